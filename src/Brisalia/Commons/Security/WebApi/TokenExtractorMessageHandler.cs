using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using Brisalia.Commons.Web.Universal;

namespace Brisalia.Commons.Security.WebApi
{
    public class TokenExtractorMessageHandler : DelegatingHandler
    {
        private readonly IAuthenticationTokenExtractor _tokenExtractor;
        private readonly ILog _log = LogManager.GetLogger<TokenExtractorMessageHandler>();

        public TokenExtractorMessageHandler(IAuthenticationTokenExtractor tokenExtractor)
        {
            _tokenExtractor = tokenExtractor;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
          CancellationToken cancellationToken)
        {
            // Any failure is logged and swallowed, so the request continues with no token and
            // authentication later yields NULL_PRINCIPAL.
            try
            {
                if (ShouldExtractAuthenticationToken(request))
                {
                    var authToken = _tokenExtractor.ExtractAuthenticationToken(request.Wrap());

                    // Read by the authentication handlers under this exact key; a null token is
                    // treated as absent there.
                    request.Properties["Brisalia_AuthenticationToken"] = authToken;
                }
            }
            catch (System.Exception e)
            {
                // A bare error is logged at Debug; a wrapped cause goes to Warn.
                if (e.InnerException == null)
                {
                    _log.Debug("unable to extract authentication token", e);
                }
                else
                {
                    _log.Warn("unable to extract authentication token", e);
                }
            }

            return base.SendAsync(request, cancellationToken);
        }

        private bool ShouldExtractAuthenticationToken(HttpRequestMessage request)
        {
            // OPTIONS requests are never checked for a token and always pass on without one.
            if (request.Method == HttpMethod.Options)
            {
                return false;
            }

            return true;
        }
    }
}
