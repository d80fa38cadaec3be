/*
 * Handles exceptions, with or without a request context and extra name-value details, and returns
 * a bool. Exception types or filters can be marked to ignore, and an event is raised with the
 * details list before it is formatted.
 */
using System;
using System.Collections.Generic;
using Brisalia.Commons.Web.Universal;

namespace Brisalia.Commons.Web
{
    public interface IGlobalExceptionHandler
    {
        bool HandleException(Exception ex, IRequestContext request, ICollection<KeyValuePair<string, string>> info = null);
        bool HandleException(Exception ex, ICollection<KeyValuePair<string, string>> customInfo = null);
        void IgnoreExceptions(params Type[] types);
        void IgnoreExceptions(params ExceptionFilter[] filters);
        event Action<Exception, IRequestContext, IList<KeyValuePair<string, string>>> BeforeExceptionInfoFormat;
    }
}
