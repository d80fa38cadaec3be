/*
 * MVC action filter that appends provider-supplied headers to the System.Web response after each
 * action runs. The provider is resolved lazily on first use and receives an adapter over the
 * current HttpContext. A null array adds nothing.
 */
using System;
using System.Web.Mvc;
using Brisalia.Commons.Web.Universal;

namespace Brisalia.Commons.Web
{
    public class GlobalSecurityHeadersMvcFilterAttribute : ActionFilterAttribute
    {
        private readonly Lazy<ISecurityHeadersProvider> _securityHeadersProvider;

        public GlobalSecurityHeadersMvcFilterAttribute(Lazy<ISecurityHeadersProvider> securityHeadersProvider)
        {
            _securityHeadersProvider = securityHeadersProvider;
        }

        public override void OnActionExecuted(ActionExecutedContext filterContext)
        {
            var httpContext = filterContext.HttpContext;
            var securityHeaders = _securityHeadersProvider.Value.GetSecurityHeaders(new WebRequestContextAdapter(httpContext));
            if (securityHeaders != null)
            {
                var httpResponse = httpContext.Response;
                // The provider's result is indexed with Length, and each pair is appended with
                // Headers.Add, which adds rather than replaces an existing value.
                for (int i = 0, n = securityHeaders.Length; i != n; ++i)
                {
                    httpResponse.Headers.Add(securityHeaders[i].Key, securityHeaders[i].Value);
                }
            }
        }
    }
}
