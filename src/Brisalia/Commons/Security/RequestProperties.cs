/*
 * Shared key name used for the authentication token among request properties.
 */
namespace Brisalia.Commons.Security
{
    public static class RequestProperties
    {
        public const string AuthenticationTokenKey = "Brisalia_AuthenticationToken";
    }
}
