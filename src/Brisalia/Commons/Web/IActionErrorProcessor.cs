/*
 * Handles a Web API action that ended in an exception: it can replace the missing response and
 * gather name-value details about the call for error reporting.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Claims;
using System.Web;
using System.Web.Http.ExceptionHandling;
using System.Web.Http.Filters;
using System.Web.Http.Results;

namespace Brisalia.Commons.Web
{
    public interface IActionErrorProcessor
    {
        void UpdateResponseIfNeeded(HttpActionExecutedContext actionExecutedContext);
        ICollection<KeyValuePair<string, string>> ExtractExceptionInfo(HttpActionExecutedContext actionExecutedContext);
    }
}
