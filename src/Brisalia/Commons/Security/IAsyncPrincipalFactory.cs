/*
 * Builds a Principal asynchronously from a request context and an authentication token.
 */
using System.Security.Claims;
using System.Threading.Tasks;
using Brisalia.Commons.Web.Universal;

namespace Brisalia.Commons.Security
{
    public interface IAsyncPrincipalFactory
    {
        Task<Principal> CreatePrincipalAsync(IRequestContext wrappedRequest, IAuthenticationToken token);
    }
}
