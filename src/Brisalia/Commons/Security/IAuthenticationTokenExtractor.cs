/*
 * Pulls an authentication token out of a request context.
 */
using Brisalia.Commons.Web.Universal;

namespace Brisalia.Commons.Security
{
    public interface IAuthenticationTokenExtractor
    {
        IAuthenticationToken ExtractAuthenticationToken(IRequestContext request);
    }
}
