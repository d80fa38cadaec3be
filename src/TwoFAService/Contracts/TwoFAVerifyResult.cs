/*
 * MessagePack result reporting one verification outcome.
 */
using MessagePack;

namespace TwoFAService.Contracts
{
    [MessagePackObject]
    public class TwoFAVerifyResult
    {
        [Key(0)]
        public TwoFAResultType Type { get; set; } 
    }

    /// <summary>
    /// Serialized by numeric value, so reordering members changes the wire format.
    /// </summary>
    public enum TwoFAResultType
    {
        Verified,
        NotVerified,
        ToManyAttempts,
        Expired
    }
}
