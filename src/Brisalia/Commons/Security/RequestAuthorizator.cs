/*
 * Decorates another request authorizator with a check that hands the whole request to an
 * IRequestAcceptor. The wrapped authorizator decides which requests are exempt, and those return
 * true at once. A URL matching UrlPattern that the acceptor refuses throws ForbiddenException.
 * Every other request goes on down the chain.
 */
namespace Brisalia.Commons.Security
{
    public class RequestAuthorizator : IRequestAuthorizator
    {
        private readonly IRequestAuthorizator _nextAuthorizator;
        private readonly IRequestAcceptor _requestAcceptor;

        public string ForbiddenMessage { get; set; } = "API access denied";
        public string UrlPattern { get; set; } = "*";

        public RequestAuthorizator(IRequestAuthorizator nextAuthorizator, IRequestAcceptor requestAcceptor)
        {
            _nextAuthorizator = nextAuthorizator;
            _requestAcceptor = requestAcceptor;
        }

        public bool AuthorizePrincipal(Principal principal, AuthorizationRequest request)
        {
            if (HasNoAuthorization(request))
            {
                return true;
            }

            // The URL match is evaluated first, so the acceptor is consulted only for matching
            // URLs.
            if (PatternMatcher.IsUrlMatch(UrlPattern, request.Url) && !_requestAcceptor.IsRequestAccepted(principal, request))
            {
                throw new ForbiddenException(ForbiddenMessage);
            }

            return _nextAuthorizator.AuthorizePrincipal(principal, request);
        }

        public bool HasNoAuthorization(AuthorizationRequest request)
        {
            return _nextAuthorizator.HasNoAuthorization(request);
        }
    }
}
