/*
 * MessagePack reply to a social document validation: a success flag plus plain and formatted error
 * text and error tokens.
 */
using MessagePack;

namespace Brisalia.Auth.Unlock.Contracts.Structures
{
    [MessagePackObject]
    public class SocialDocumentValidationResponse
    {
        [Key(0)]
        public bool IsSuccess { get; set; }
        [Key(1)]
        public string FormattedErrorMessage { get; set; }
        [Key(2)]
        public string ErrorMessage { get; set; }
        [Key(3)]
        public string[] ErrorTokens { get; set; }
    }
}
