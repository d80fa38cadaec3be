/*
 * Logs unhandled exceptions unless a filter group marks them as ignored. The overload that takes a
 * request context builds Url, Method and Client IP pairs, appends any caller info after a blank
 * separator pair, and lets BeforeExceptionInfoFormat subscribers edit the list before processing.
 * The overload without a context passes the caller info straight through. Ignoring is decided by a
 * "/metrics/" URL check first, then by the filters, and an AggregateException counts as ignored
 * when all of its flattened inner exceptions are. IgnoreExceptions adds filters after
 * construction.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using System.Web;
using Common.Logging;
using Brisalia.Commons.Client;
using Brisalia.Commons.Format;
using Brisalia.Commons.Web.Universal;

namespace Brisalia.Commons.Web
{
    public class DefaultGlobalExceptionHandler : IGlobalExceptionHandler
    {
        private readonly ILog _log = LogManager.GetLogger<DefaultGlobalExceptionHandler>();
        /// <summary>
        /// Filled by the constructor and by IgnoreExceptions, and consulted for every exception
        /// that reaches IsExceptionIgnored.
        /// </summary>
        private readonly ExceptionFilterGroup _ignoredExceptions = new ExceptionFilterGroup();

        /// <summary>
        /// Subscribers get the same mutable list that is later formatted, so entries they add or
        /// remove change the logged detail. Only the context overload raises it.
        /// </summary>
        public event Action<Exception, IRequestContext, IList<KeyValuePair<string, string>>> BeforeExceptionInfoFormat;

        public DefaultGlobalExceptionHandler()
        {
            _ignoredExceptions.AddFilter(new ExceptionFilter(typeof(OperationCanceledException)));
            _ignoredExceptions.AddFilter(new ExceptionFilter(typeof(TaskCanceledException)));
            _ignoredExceptions.AddFilter(new ExceptionFilter(typeof(TaskCanceledException)));
            // These filters are built with feed path strings, and Check is later given the Url
            // info value as its third argument.
            _ignoredExceptions.AddFilter(new ExceptionFilter(typeof(HttpException), null, "/rss", false));
            _ignoredExceptions.AddFilter(new ExceptionFilter(typeof(HttpException), null, "/feed", false));
            _ignoredExceptions.AddFilter(new ExceptionFilter(typeof(HttpException), null, "/feeds", false));
        }

        public bool HandleException(Exception ex, IRequestContext ctx, ICollection<KeyValuePair<string, string>> customInfo = null)
        {
            // A null exception is reported as handled (true) after a warning, with nothing else
            // logged.
            if (ex == null)
            {
                _log.WarnFormat("HandleException called with null exception. Ignoring.");
                return true;
            }

            try
            {
                var list = CreateInfo(ctx);
                if (customInfo != null && customInfo.Any())
                {
                    // The empty key/value pair separates the request pairs from the caller's pairs
                    // in the formatted output, and it is only added when the caller passed at
                    // least one pair.
                    list.Add(new KeyValuePair<string, string>(string.Empty, string.Empty));
                    list.AddRange(customInfo);
                }

                // A throwing subscriber falls into the catch below, so the exception is never
                // logged by ProcessUnhandledException and false is returned.
                BeforeExceptionInfoFormat?.Invoke(ex, ctx, list);
                
                return ProcessUnhandledException(ex, list);
            }
            catch (Exception e)
            {
                _log.Fatal("unable to handle exception", e);
            }
            // False is returned only when handling itself threw.
            return false;
        }
        
        public bool HandleException(Exception ex, ICollection<KeyValuePair<string, string>> customInfo = null)
        {
            if (ex == null)
            {
                _log.WarnFormat("HandleException called with null exception. Ignoring.");
                return true;
            }
            
            try
            {
                // The customInfo value may be null here, in which case TryGetUrlFromInfo yields a
                // null url and the "/metrics/" check cannot match.
                return ProcessUnhandledException(ex, customInfo);
            }
            catch (Exception e)
            {
                _log.Fatal("unable to handle exception", e);
            }
            return false;
        }

        public void IgnoreExceptions(params Type[] types)
        {
            foreach (var type in types)
            {
                _ignoredExceptions.AddFilter(new ExceptionFilter(type));
            }
        }

        public void IgnoreExceptions(params ExceptionFilter[] filters)
        {
            foreach (var filter in filters)
            {
                _ignoredExceptions.AddFilter(filter);
            }
        }

        /// <summary>
        /// Any failure while reading the context, such as the NullReferenceException from a null
        /// context, yields the N/A list, so "N/A" becomes the url value checked by the filters.
        /// </summary>
        private List<KeyValuePair<string, string>> CreateInfo(IRequestContext context)
        {
            try
            {
                return new List<KeyValuePair<string, string>>()
                {
                    new KeyValuePair<string, string>("Url", context.Url.ToString()),
                    new KeyValuePair<string, string>("Method", context.Method),
                    new KeyValuePair<string, string>("Client IP", context.ClientIp),
                };
            }
            catch
            {
                return new List<KeyValuePair<string, string>>()
                {
                    new KeyValuePair<string, string>("Url", "N/A"),
                    new KeyValuePair<string, string>("Method", "N/A"),
                    new KeyValuePair<string, string>("Client IP", "N/A"),
                };
            }
        }

        private bool ProcessUnhandledException(Exception unhandledException, ICollection<KeyValuePair<string, string>> info)
        {
            // Returns true both when the exception is logged and when it is ignored.
            if (!IsExceptionIgnored(unhandledException, info))
            {
                var detail = "An UNHANDLED excepton occurred. See below." + Environment.NewLine + DefaultExceptionFormatter.FormatException(unhandledException, info, html: false);
                _log.Error(detail, unhandledException);
            }
            else
            {
                _log.DebugFormat("Exception ignored:{0}", unhandledException, unhandledException.Message);
            }

            return true;
        }

        private string TryGetUrlFromInfo(ICollection<KeyValuePair<string, string>> info)
        {
            if (info == null)
            {
                return null;
            }

            // When no "Url" key exists, FirstOrDefault returns a default pair whose Value is null.
            return info.FirstOrDefault(x => x.Key == "Url").Value;
        }
        
        private bool IsExceptionIgnored(Exception unhandledException, ICollection<KeyValuePair<string, string>> info = null)
        {
            if (unhandledException == null)
            {
                return true;
            }

            var url = TryGetUrlFromInfo(info);
            if (!string.IsNullOrEmpty(url) && url.Contains("/metrics/"))
            {
                return true;
            }

            var isIgnored = _ignoredExceptions.Check(unhandledException.GetType(), unhandledException.Message, url);
            if (!isIgnored && unhandledException is AggregateException aggEx)
            {
                // For example, an aggregate holding only OperationCanceledException and
                // TaskCanceledException is ignored, but adding one InvalidOperationException makes
                // it logged. All returns true for an empty sequence, so an aggregate with no inner
                // exceptions is also ignored.
                isIgnored = aggEx.Flatten().InnerExceptions.All(ex => _ignoredExceptions.Check(ex.GetType(), ex.Message, url));
            }

            return isIgnored;
        }
    }
}
