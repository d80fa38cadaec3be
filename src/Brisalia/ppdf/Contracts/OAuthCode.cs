/*
 * Wraps one OAuth code string.
 */
namespace Brisalia.ppdf.Contracts
{
    public class OAuthCode
    {
        public string Code { get; set; }
    }
}
