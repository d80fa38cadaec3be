/*
 * MessagePack message carrying a session id, account id, timestamp and IP address string, each
 * under a fixed integer key.
 */
using System;
using MessagePack;

namespace Brisalia.Security.Contracts.VBUS.SessionTrackingService
{
    [MessagePackObject]
    public class SessionRequest
    {
        [Key(0)]
        public Guid SessionId { get; set; }

        [Key(1)]
        public Guid AccountId { get; set; }

        [Key(2)]
        public DateTime Time { get; set; }

        [Key(3)]
        public string IpAddress { get; set; }
    }
}
