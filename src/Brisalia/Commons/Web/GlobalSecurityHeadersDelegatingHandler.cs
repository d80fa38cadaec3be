/*
 * Adds provider-supplied headers to each Web API response after the inner handlers have produced
 * it. The Lazy wrapper defers resolving the provider until the first request passes through. A
 * null header set leaves the response unchanged.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using Brisalia.Commons.Web.Universal;

namespace Brisalia.Commons.Web
{
    public class GlobalSecurityHeadersDelegatingHandler : DelegatingHandler
    {
        private readonly Lazy<ISecurityHeadersProvider> _securityHeadersProvider;

        public GlobalSecurityHeadersDelegatingHandler(Lazy<ISecurityHeadersProvider> securityHeadersProvider)
        {
            _securityHeadersProvider = securityHeadersProvider;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // The headers are added after awaiting the inner pipeline, so the provider can inspect
            // the finished response through the adapter.
            var response = await base.SendAsync(request, cancellationToken);
            var securityHeaders = _securityHeadersProvider.Value.GetSecurityHeaders(new WebApiRequestContextAdapter(request, response));
            if (securityHeaders != null)
            {
                foreach (var header in securityHeaders)
                {
                    // HttpHeaders.Add throws for names reserved for content headers or for invalid
                    // values, and such an exception propagates out of SendAsync.
                    response.Headers.Add(header.Key, header.Value);
                }
            }
            
            return response;
        }
    }
}
