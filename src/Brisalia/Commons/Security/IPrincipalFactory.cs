/*
 * Builds a Principal synchronously from a request context and an authentication token.
 */
using System.Security.Claims;
using Brisalia.Commons.Web.Universal;

namespace Brisalia.Commons.Security
{
    public interface IPrincipalFactory
    {        
        Principal CreatePrincipal(IRequestContext wrappedRequest, IAuthenticationToken token);
    }
}
