/*
 * Groups the password recovery switch, custom URL and title, serialized by MessagePack under keys
 * 0 to 2.
 */
using MessagePack;

namespace Brisalia.ppdf.Contracts
{
    [MessagePackObject]
    public class PasswordRecoverySettings
    {
        [Key(0)]
        public bool PasswordRecoveryAllow { get; set; }
        
        [Key(1)]
        public string PasswordRecoveryCustomUrl { get; set; }
        
        [Key(2)]
        public string PasswordRecoveryTitle { get; set; }
    }
}
