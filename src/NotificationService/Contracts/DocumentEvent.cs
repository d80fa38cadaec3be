/*
 * Abstract event bases that extend Event's keys: document events add current and previous document
 * contexts plus a user, while user events add only a user.
 */
using MessagePack;
using Brisalia.Auth.Unlock.Contracts.Structures;

namespace NotificationService.Contracts
{
    [MessagePackObject]
    public abstract class DocumentEvent : Event
    {
        [Key(4)]
        public DocumentContext Context { get; set; }

        [Key(5)]
        public DocumentContext PrevVersionContext { get; set; }

        /// <summary>
        /// Key 6 stays free here because ExternalApiFailedEvent uses it.
        /// </summary>
        [Key(7)]
        public UserForAuthentication User { get; set; }
    }

    [MessagePackObject]
    public abstract class UserEvent : Event
    {
        [Key(4)]
        public UserForAuthentication User { get; set; }
    }
}
