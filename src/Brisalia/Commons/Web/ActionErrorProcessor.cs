/*
 * Turns a failed Web API action into a generic error response and gathers details about the failed
 * call for error reports.
 */
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Security.Principal;
using System.Web;
using System.Web.Http.Filters;
using System.Web.Http.Results;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Brisalia.Commons.Security.WebApi;

namespace Brisalia.Commons.Web
{
    /// <summary>
    /// Answers an action that failed without a response with a 500 and tells what the action was called with.
    /// </summary>
    public class ActionErrorProcessor : IActionErrorProcessor
    {
        /// <summary>
        /// Acts only when an exception occurred and nothing has set a response yet. The 500 body is
        /// a MessageResponse with a fixed code and message and does not include the exception text.
        /// </summary>
        public void UpdateResponseIfNeeded(HttpActionExecutedContext actionExecutedContext)
        {
            if (actionExecutedContext.Exception != null && actionExecutedContext.Response == null)
            {
                actionExecutedContext.Response = actionExecutedContext.Request.CreateResponse(HttpStatusCode.InternalServerError, new MessageResponse
                {
                    Code = "INTERNAL_SERVER_ERROR",
                    Message = "the request could not be processed"
                });
            }
        }

        /// <summary>
        /// Lists user, controller and action names, then one entry per action argument; any value
        /// is null when its principal, identity, descriptor or argument is missing.
        /// </summary>
        public ICollection<KeyValuePair<string, string>> ExtractExceptionInfo(HttpActionExecutedContext actionExecutedContext)
        {
            var actionContext = actionExecutedContext.ActionContext;
            IPrincipal principal = actionContext.RequestContext?.Principal;
            var info = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("User", principal?.Identity?.Name),
                new KeyValuePair<string, string>("Controller", actionContext.ControllerContext?.ControllerDescriptor?.ControllerName),
                new KeyValuePair<string, string>("Action", actionContext.ActionDescriptor?.ActionName),
            };
            // Each argument is rendered with ToString, so complex objects show whatever their
            // ToString returns; entries are named like "Argument id".
            info.AddRange(actionContext.ActionArguments.Select(argument => new KeyValuePair<string, string>("Argument " + argument.Key, argument.Value?.ToString())));
            return info;
        }
    }
}
