namespace Brisalia.Commons.Security
{
    public interface IRequestAuthorizator
    {
        /// <summary>
        /// AuthorizationMessageHandler calls this only after HasNoAuthorization returned false and
        /// the principal is not NULL_PRINCIPAL.
        /// </summary>
        bool AuthorizePrincipal(Principal principal, AuthorizationRequest request);

        /// <summary>
        /// Verified if the authorization is not sensitive.
        /// </summary>
        /// <returns>True if has no restrictions, false otherwise.</returns>
        bool HasNoAuthorization(AuthorizationRequest request);
    }
}
