using System;
using System.Web;
using System.Web.Mvc;
using Brisalia.Commons.Web.Universal;

namespace Brisalia.Commons.Security.Mvc
{
    /// <summary>
    /// Checks each request by app id, path, method and referrer host. It also turns a
    /// ForbiddenException thrown by an action into a forbidden response.
    /// </summary>
    public class AuthorizationFilterAttribute : FilterAttribute, IAuthorizationFilter, IExceptionFilter
    {
        public IRequestAuthorizator Authorizator { get; set; }
        public IAppIdProvider AppIdProvider { get; set; }
        public IAuthorizationResponseFactory AuthorizationResponseFactory { get; set; }

        public void OnAuthorization(AuthorizationContext filterContext)
        {
            // The three properties only have setters, so they are checked on every call. A missing
            // one then fails here by name, not later as a bare null dereference.
            if (Authorizator == null)
            {
                throw new NullReferenceException("Authorizator must be set");
            }

            if (AppIdProvider == null)
            {
                throw new NullReferenceException("AppIdProvider must be set");
            }

            if (AuthorizationResponseFactory == null)
            {
                throw new NullReferenceException("AuthorizationResponseFactory must be set");
            }


            var http = filterContext.HttpContext;
            var authorizationRequest = CreateAuthorizationRequest(filterContext.HttpContext);
            var principal = http.Request.GetUserPrincipal();

            try
            {
                // A request that HasNoAuthorization is let through without looking at the
                // principal. Otherwise a denied request gets a forbidden response when
                // authenticated, or an unauthorized one when not.
                if (!Authorizator.HasNoAuthorization(authorizationRequest) &&
                    !Authorizator.AuthorizePrincipal(principal, authorizationRequest))

                {
                    if (principal.Identity.IsAuthenticated)
                    {
                        filterContext.Result = CreateForbiddenResponse(http, authorizationRequest,
                          "insufficient privileges");
                    }
                    else
                    {
                        filterContext.Result = CreateUnauthorizedResponse(http, authorizationRequest);
                    }
                }
            }
            catch (ForbiddenException e)
            {
                // An authorizator can deny by throwing ForbiddenException. Its message is passed
                // on to the forbidden response.
                filterContext.Result = CreateForbiddenResponse(http, authorizationRequest, e.Message);
            }
        }

        /// <summary>
        /// The host is null when the request carries no Referer header. The method is virtual, so
        /// subclasses can build the request differently.
        /// </summary>
        protected virtual AuthorizationRequest CreateAuthorizationRequest(HttpContextBase context)
        {
            var referrer = context.Request.UrlReferrer;
            string host = null;
            if (referrer != null)
            {
                host = referrer.Host;
            }

            return new AuthorizationRequest(AppIdProvider.AppId, context.Request.Url.AbsolutePath,
              context.Request.HttpMethod, host);
        }

        private ActionResult CreateUnauthorizedResponse(HttpContextBase context,
          AuthorizationRequest authorizationRequest)
        {
            return AuthorizationResponseFactory.CreateUnauthorizedResponse(context, authorizationRequest);
        }

        private ActionResult CreateForbiddenResponse(HttpContextBase context,
          AuthorizationRequest authorizationRequest, string message)
        {
            return AuthorizationResponseFactory.CreateForbiddenResponse(context, authorizationRequest, message);
        }

        /// <summary>
        /// Handles ForbiddenException thrown while the action runs. ExceptionHandled must be set,
        /// or MVC rethrows the exception after the exception filters.
        /// </summary>
        public void OnException(ExceptionContext filterContext)
        {
            if (filterContext.Exception is ForbiddenException)
            {
                var authorizationRequest = CreateAuthorizationRequest(filterContext.HttpContext);

                filterContext.ExceptionHandled = true;
                filterContext.Result = CreateForbiddenResponse(filterContext.HttpContext, authorizationRequest,
                  filterContext.Exception.Message);
            }
        }
    }
}
