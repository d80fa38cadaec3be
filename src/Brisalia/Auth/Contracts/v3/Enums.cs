/*
 * Defines three API levels pairing local or remote authentication with authorization.
 */
namespace Brisalia.Auth.Contracts.v3
{
    public enum ApiLevel
    {
        LocalAuthenticationAndAuthorization,

        RemoteAuthenticationAndAuthorization,

        RemoteAuthenticationAndLocalAuthorization,
    }
}
