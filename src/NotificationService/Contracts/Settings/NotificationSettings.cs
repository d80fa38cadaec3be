using MessagePack;
using System.Collections.Generic;

namespace NotificationService.Contracts.Settings
{
    /// <summary>
    /// These lists have no initializer, so they are null unless set or deserialized.
    /// </summary>
    [MessagePackObject]
    public class NotificationSettings
    {
        /// <summary>
        /// The list of all notification target settings
        /// </summary>
        [Key(0)]
        public List<NotificationTargetSettings> TargetSettings;

        /// <summary>
        /// The list of all event settings
        /// </summary>
        [Key(1)]
        public List<EventSettings> EventSettings;
    }
}
