using System.Security.Principal;
using System.Web;
using System.Web.Mvc;
using System.Web.Mvc.Filters;
using Common.Logging;
using Brisalia.Commons.Web.Universal;

namespace Brisalia.Commons.Security.Mvc
{
    public class AuthenticationFilterAttribute : FilterAttribute, IAuthenticationFilter
    {
        private readonly ILog _log = LogManager.GetLogger<AuthenticationFilterAttribute>();

        public IAuthenticationTokenExtractor TokenExtractor { get; set; }

        public IPrincipalFactory PrincipalFactory { get; set; }

        /// <summary>
        /// TokenExtractor and PrincipalFactory must be set; only AuthenticationException is caught,
        /// so other errors reach MVC.
        /// </summary>
        public void OnAuthentication(AuthenticationContext filterContext)
        {
            // Stays NULL_PRINCIPAL when authentication fails, so the request always carries a
            // principal.
            var principal = Principal.NULL_PRINCIPAL;
            try
            {
                var request = filterContext.HttpContext.Wrap();
                var token = TokenExtractor.ExtractAuthenticationToken(request);

                principal = PrincipalFactory.CreatePrincipal(request, token);
            }
            catch (AuthenticationException e)
            {
                // A bare rejection is logged at Debug; one wrapping another error goes to Warn.
                if (e.InnerException == null)
                {
                    _log.Debug("unable to authenticate request", e);
                }
                else
                {
                    _log.Warn("unable to authenticate request", e);
                }
            }

            // Read before the principal below is assigned, so the user set by the host stays
            // reachable under this key.
            HttpContext.Current.Items["Brisalia_IIS_UserPrincipal"] = HttpContext.Current.User;
            filterContext.Principal = principal;
        }

        public void OnAuthenticationChallenge(AuthenticationChallengeContext filterContext)
        {
        }
    }
}
