using System.Security.Principal;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using System.Web.Mvc.Filters;
using Common.Logging;
using Brisalia.Commons.Web.Universal;

namespace Brisalia.Commons.Security.Mvc
{
    public class AsyncAuthenticationFilterAttribute : FilterAttribute, IAuthenticationFilter
    {
        public IAuthenticationTokenExtractor TokenExtractor { get; set; }

        public IAsyncPrincipalFactory PrincipalFactory { get; set; }

        private readonly ILog _log = LogManager.GetLogger<AsyncAuthenticationFilterAttribute>();

        public void OnAuthentication(AuthenticationContext filterContext)
        {
            // On an AuthenticationException the request goes on with NULL_PRINCIPAL instead of
            // failing. Other exceptions propagate.
            var principal = Principal.NULL_PRINCIPAL;
            try
            {
                var request = filterContext.HttpContext.Wrap();
                var token = TokenExtractor.ExtractAuthenticationToken(request);

                // Task.Run moves the async factory off the request's synchronization context, so
                // blocking on its result here does not deadlock on its continuations.
                principal = Task.Run(() => PrincipalFactory.CreatePrincipalAsync(request, token)).GetAwaiter().GetResult();
            }
            catch (AuthenticationException e)
            {
                // Without an inner exception the request was plainly not authenticated, which is
                // logged at Debug. A wrapped cause is logged at Warn.
                if (e.InnerException == null)
                {
                    _log.Debug("unable to authenticate request", e);
                }
                else
                {
                    _log.Warn("unable to authenticate request", e);
                }
            }

            // This runs before the principal is set, because MVC copies filterContext.Principal
            // into HttpContext.User. That would replace the user IIS authenticated, which is kept
            // here.
            HttpContext.Current.Items["Brisalia_IIS_UserPrincipal"] = HttpContext.Current.User;
            filterContext.Principal = principal;
        }

        public void OnAuthenticationChallenge(AuthenticationChallengeContext filterContext)
        {
        }
    }
}
