/*
 * Wraps another request authorizator and, before delegating to it, rejects requests whose origin
 * the acceptor refuses for the principal. Requests that the inner chain marks as needing no
 * authorization pass without any origin check. Only URLs matching UrlPattern are checked. A
 * refusal throws ForbiddenException, so the inner authorizators never run.
 */
using System;

namespace Brisalia.Commons.Security
{
    /// <summary>
    /// The false flag makes any use a compiler warning rather than an error.
    /// </summary>
    [Obsolete("OriginAuthorizator has been superceded by RequestAuthorizator and kept only for backwards compatibility. Use RequestAuthorizator when possible.", false)]
    public class OriginAuthorizator : IRequestAuthorizator
    {
        private readonly IRequestAuthorizator _next;
        private readonly IOriginAcceptor _acceptor;

        public string ForbiddenMessage { get; set; } = "invalid API client";
        public string UrlPattern { get; set; } = "*";

        public OriginAuthorizator(IRequestAuthorizator next, IOriginAcceptor acceptor)
        {
            _next = next;
            _acceptor = acceptor;
        }
        public bool AuthorizePrincipal(Principal principal, AuthorizationRequest request)
        {
            if (HasNoAuthorization(request))
            {
                return true;
            }

            if (PatternMatcher.IsUrlMatch(UrlPattern, request.Url) && !_acceptor.IsOriginAccepted(principal, request.Origin))
            {
                throw new ForbiddenException(ForbiddenMessage);
            }

            return _next.AuthorizePrincipal(principal, request);
        }

        public bool HasNoAuthorization(AuthorizationRequest request)
        {
            return _next.HasNoAuthorization(request);
        }
    }
}
