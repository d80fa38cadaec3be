/*
 * Names which kind of result is returned: identity field, identity object or access token.
 */
namespace Brisalia.ppdf.Contracts
{
    public enum ResultType
    {
        IdentityField = 0,
        IdentityObject,
        AccessToken
    }
}
