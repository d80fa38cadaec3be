/*
 * Document event that also carries the failed external API call's exception message.
 */
using MessagePack;

namespace NotificationService.Contracts
{
    [MessagePackObject]
    public class ExternalApiFailedEvent : DocumentEvent
    {
        [Key(6)]
        public string ExceptionMessage;
    }
}
