using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using Brisalia.Commons.Web.Universal;

namespace Brisalia.Commons.Security.WebApi
{
    public class AuthorizationMessageHandler : DelegatingHandler
    {
        private readonly IRequestAuthorizator _authorizator;
        private readonly IAppIdProvider _appIdProvider;
        private readonly ILog _log = LogManager.GetLogger<AuthorizationMessageHandler>();

        public AuthorizationMessageHandler(IRequestAuthorizator authorizator, IAppIdProvider appIdProvider)
        {
            _authorizator = authorizator;
            _appIdProvider = appIdProvider;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
          CancellationToken cancellationToken)
        {
            var authorizationRequest = CreateAuthorizationRequest(request);
            // Reads the principal set by an authentication handler, which must run before this
            // one.
            var principal = request.GetUserPrincipal();
            try
            {
                // Requests with no restrictions pass first, so anonymous callers reach them.
                if (_authorizator.HasNoAuthorization(authorizationRequest))
                {
                    return await base.SendAsync(request, cancellationToken);
                }

                // A reference match only. A different principal with an unauthenticated identity
                // goes on to AuthorizePrincipal and, if refused, gets 401.
                if (ReferenceEquals(principal, Principal.NULL_PRINCIPAL))
                {
                    return CreateForbiddenResponse(request, authorizationRequest, "access denied");
                }

                if (_authorizator.AuthorizePrincipal(principal, authorizationRequest))
                {
                    return await base.SendAsync(request, cancellationToken);
                }

                // An authenticated but unauthorised user gets 403; one without an authentication
                // type gets 401.
                if (principal != null && principal.Identity.IsAuthenticated)
                {
                    return CreateForbiddenResponse(request, authorizationRequest, "insufficient privileges");
                }

                return CreateUnauthorizedResponse(request, authorizationRequest);
            }
            catch (ForbiddenException e)
            {
                return CreateForbiddenResponse(request, authorizationRequest, e.Message);
            }
        }

        protected virtual AuthorizationRequest CreateAuthorizationRequest(HttpRequestMessage request)
        {
            // Host is null when there is no Referer header.
            var referrer = request.Headers.Referrer;
            string host = null;
            if (referrer != null)
            {
                host = referrer.Host;
            }

            // AbsolutePath drops the query string: /api/items?id=3 is checked as /api/items.
            return new AuthorizationRequest(_appIdProvider.AppId, request.RequestUri.AbsolutePath,
              request.Method.Method, host);
        }

        protected virtual HttpResponseMessage CreateForbiddenResponse(HttpRequestMessage request,
          AuthorizationRequest authorizationRequest, string reason)
        {
            // The principal must be non-null here. For NULL_PRINCIPAL the name is null and shows
            // as empty in the message.
            var principal = request.GetUserPrincipal();
            _log.Info(
              m =>
                m("forbidden access by user '{0}' to url '{1}' due '{2}'", principal.Identity.Name, authorizationRequest.Url, reason));
            return request.CreateResponse(HttpStatusCode.Forbidden, new MessageResponse
            {
                Code = "FORBIDDEN",
                Message =
                  $"'{principal.Identity.Name}' cannot access '{authorizationRequest.Url}' with method '{authorizationRequest.HttpMethod}' due to '{reason}'"
            });
        }

        protected virtual HttpResponseMessage CreateUnauthorizedResponse(HttpRequestMessage request,
          AuthorizationRequest authorizationRequest)
        {
            _log.Debug(m => m("unauthorized access to url='{0}'", authorizationRequest.Url));
            return request.CreateResponse(HttpStatusCode.Unauthorized, new MessageResponse
            {
                Code = "UNAUTHORIZED",
                Message =
                  $"path '{authorizationRequest.Url}' with method '{authorizationRequest.HttpMethod}' requires authentication"
            });
        }
    }
}
