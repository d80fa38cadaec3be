/*
 * Two verification kinds: SessionToken is 0, the default, and SsoToken is 1.
 */
namespace Brisalia.Auth.Unlock.Contracts.Structures
{
    public enum WebViewerSessionTokenVerificationType
    {
        SessionToken,
        SsoToken
    }
}
