using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using Brisalia.Commons.Web.Universal;

namespace Brisalia.Commons.Security.WebApi
{
    public class AsyncAuthenticationMessageHandler : DelegatingHandler
    {
        private readonly IAsyncPrincipalFactory _principalFactory;
        private readonly ILog _log = LogManager.GetLogger<AsyncAuthenticationMessageHandler>();

        public AsyncAuthenticationMessageHandler(IAsyncPrincipalFactory principalFactory)
        {
            _principalFactory = principalFactory;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
          CancellationToken cancellationToken)
        {
            // NULL_PRINCIPAL is kept when no token exists or authentication fails, and the
            // authorization handler recognises it by reference.
            var principal = Principal.NULL_PRINCIPAL;
            try
            {
                object authToken;
                // TokenExtractorMessageHandler stores the token under this same key, so it must
                // run earlier. A null value fails the type check and counts as absent.
                if (request.Properties.TryGetValue("Brisalia_AuthenticationToken", out authToken) &&
                    authToken is IAuthenticationToken)
                {
                    principal =
                      await _principalFactory.CreatePrincipalAsync(request.Wrap(), (IAuthenticationToken) authToken);
                }
                else
                {
                    _log.Debug(m => m("request does no contain authentication token => {0} {1}", request.RequestUri,
                      request.Method.Method));
                }
            }
            catch (AuthenticationException e)
            {
                // A bare rejection is logged at Debug; a wrapped cause goes to Warn. Other
                // exceptions propagate.
                if (e.InnerException == null)
                {
                    _log.DebugFormat("authentication failed: {0}", e.Message);
                }
                else
                {
                    _log.Warn("unable to authenticate request", e);
                }
            }

            // Set on every path, so later handlers always find a principal.
            request.SetUserPrincipal(principal);

            return await base.SendAsync(request, cancellationToken);
        }
    }
}
