/*
 * Web API action filter that reports an action's exception to the injected global handler and then
 * lets the error processor adjust the response. Cancellations, SecurityException, and responses
 * that are already 401, 403 or 404 skip both reporting and the processor. The processor still runs
 * when the action threw nothing. GlobalExceptionHandler and ErrorProcessor are dereferenced
 * without null checks, so both must be assigned before the filter runs.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http.Filters;
using Brisalia.Commons.Security;
using Brisalia.Commons.Web.Universal;

namespace Brisalia.Commons.Web
{
    public class GlobalExceptionHandlerAttribute : ActionFilterAttribute
    {
        public IGlobalExceptionHandler GlobalExceptionHandler { get; set; }
        public IActionErrorProcessor ErrorProcessor { get; set; }

        public override void OnActionExecuted(HttpActionExecutedContext actionExecutedContext)
        {
            if (ReportErrorFromContext(actionExecutedContext))
            {
                ErrorProcessor.UpdateResponseIfNeeded(actionExecutedContext);
            }

            base.OnActionExecuted(actionExecutedContext);
        }

        /// <summary>
        /// Tries to report the error from the action execution context
        /// </summary>
        /// <returns>indicates if the exception should be processed by the error processing pipeline</returns>
        private bool ReportErrorFromContext(HttpActionExecutedContext actionExecutedContext)
        {
            var exception = actionExecutedContext.Exception;
            if (exception != null)
            {
                // Because && binds tighter than ||, ignored exception types return false
                // regardless of the response, and the status codes are only checked when a
                // response exists.
                if (IsExceptionIgnored(exception) ||
                    actionExecutedContext.Response != null && 
                    (actionExecutedContext.Response.StatusCode == HttpStatusCode.Unauthorized ||
                     actionExecutedContext.Response.StatusCode == HttpStatusCode.Forbidden || 
                     actionExecutedContext.Response.StatusCode == HttpStatusCode.NotFound))
                {
                    return false;
                }
                
                // The handler's boolean result is discarded, and processing continues the same way
                // whether the exception was logged or filtered.
                GlobalExceptionHandler.HandleException(exception, new WebApiRequestContextAdapter(actionExecutedContext.Request, actionExecutedContext.Response), ErrorProcessor.ExtractExceptionInfo(actionExecutedContext));
            }

            return true;
        }
        
        private static bool IsExceptionIgnored(Exception exception)
        {
            // The is checks also match derived types, so any subclass of these exceptions is
            // ignored too.
            return exception is TaskCanceledException || exception is OperationCanceledException || exception is SecurityException;
        }
    }
}
