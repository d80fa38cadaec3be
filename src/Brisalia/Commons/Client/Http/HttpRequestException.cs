/*
 * Turns a failed outgoing HTTP request into an IOException whose message names the request's
 * method and URI, and keeps the request for callers. Both constructors build that text through
 * FormatMessage before the base constructor runs.
 */
using System;
using System.IO;
using System.Net.Http;
using Brisalia.Commons.Web;
using Brisalia.Commons.Web.Universal;

namespace Brisalia.Commons.Client.Http
{
    // ReSharper disable once InconsistentNaming
    public class HttpRequestException : IOException
    {
        public HttpRequestMessage Request { get; private set; }

        public HttpRequestException(HttpRequestMessage request, Exception ex)
            : base(FormatMessage(request, ex), ex)
        {
            Request = request;
        }

        public HttpRequestException(HttpRequestMessage request, string message)
            : base(FormatMessage(request, message))
        {
            Request = request;
        }

        /// <summary>
        /// Only the caught exception's message goes into the text; the constructor above attaches
        /// the exception itself as the inner exception.
        /// </summary>
        private static string FormatMessage(HttpRequestMessage request, Exception ex)
        {
            return FormatMessage(request, ex.Message);
        }

        private static string FormatMessage(HttpRequestMessage request, string message)
        {
            // A null request or null RequestUri throws here, while the exception is still being
            // constructed.
            return string.Format("http request {0} '{1}' failed due {2}", request.Method.Method, request.RequestUri.ToString(), message);
        }
    }
}
