/*
 * Supplies the security headers to send for a request as name-value pairs.
 */
using System.Collections.Generic;
using System.Web;

namespace Brisalia.Commons.Web.Universal
{
    public interface ISecurityHeadersProvider
    {
        KeyValuePair<string, string>[] GetSecurityHeaders(IRequestContext requestContext);
    }
}
