/*
 * MessagePack context that holds only an account id.
 */
using MessagePack;
using System;

namespace NotificationService.Contracts
{
    [MessagePackObject]
    public class NotificationContext
    {
        [Key(0)]
        public Guid AccountId;
    }
}
