/*
 * Base MessagePack request naming the account, user and device at keys 0–2; subclasses continue
 * from key 3.
 */
using System;
using MessagePack;

namespace TwoFAService.Contracts
{
    [MessagePackObject]
    public class TwoFARequest
    {
        [Key(0)]
        public Guid AccountId { get; set; }

        [Key(1)]
        public string UserId { get; set; }

        [Key(2)]
        public Guid DeviceId { get; set; }
    }
}
