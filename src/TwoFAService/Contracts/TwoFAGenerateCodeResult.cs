/*
 * MessagePack payload returning a generated verification code at key 0.
 */
using MessagePack;

namespace TwoFAService.Contracts
{
    [MessagePackObject]
    public class TwoFAGenerateCodeResult
    {
        [Key(0)]
        public int VerificationCode { get; set; }
    }
}
