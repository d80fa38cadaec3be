/*
 * Holds an OAuth outcome as a result string and an access token.
 */
namespace Brisalia.Auth.Contracts
{
    public class OAuthResult
    {
        public string Result { get; set; }
        public string AccessToken { get; set; }
    }
}
