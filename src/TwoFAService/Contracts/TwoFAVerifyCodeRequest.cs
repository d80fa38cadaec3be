/*
 * Adds the submitted code and a store-device flag after the inherited keys 0–2.
 */
using MessagePack;

namespace TwoFAService.Contracts
{
    [MessagePackObject]
    public class TwoFAVerifyCodeRequest : TwoFARequest
    {
        [Key(3)]
        public int Code { get; set; }

        [Key(4)]
        public bool StoreDeviceId { get; set; }
    }
}
