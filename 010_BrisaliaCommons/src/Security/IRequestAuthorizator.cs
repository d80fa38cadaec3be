using Brisalia.Commons.Web.Universal;

namespace Brisalia.Commons.Security
{
    public interface IRequestAuthorizator
    {
        bool HasNoAuthorization(AuthorizationRequest request);
        bool AuthorizePrincipal(Principal principal, AuthorizationRequest request);
    }
}
