/*
 * Polymorphic notification targets: the abstract base holds an id and a name, and the Union tags
 * choose an SMTP target or an API endpoint target during deserialization.
 */
using MessagePack;
using System;

namespace NotificationService.Contracts.Settings
{
    [MessagePackObject]
    [Union(0, typeof(SmtpNotificationTargetSettings))]
    [Union(1, typeof(ApiTargetSettings))]
    public abstract class NotificationTargetSettings
    {
        /// <summary>
        /// EventSettings.TargetSettings points at a target through this Id.
        /// </summary>
        [Key(0)]
        public Guid Id;
        [Key(1)]
        public string Name;
    }


    [MessagePackObject]
    public class SmtpNotificationTargetSettings : NotificationTargetSettings
    {
        /// <summary>
        /// Subclass keys start at 2 because the base already uses keys 0 and 1.
        /// </summary>
        [Key(2)]
        public string Host;

        [Key(3)]
        public string From;

        [Key(4)]
        public int? Port;

        [Key(5)]
        public bool SSL;

        [Key(6)]
        public bool DefaultCredentials;

        [Key(7)]
        public string Username;

        [Key(8)]
        public string Password;
    }

    [MessagePackObject]
    public class ApiTargetSettings : NotificationTargetSettings
    {
        [Key(2)]
        public Uri ApiUrl;
    }

}
