/*
 * Adds remote error details to the key/value info that a global exception handler formats. Once
 * installed, a hook reacts to HttpResponseException by walking its dynamic ResponseData.
 * ExtendInfo appends the remote type, message and stack trace, then recurses, so nested remote
 * errors follow their parent depth-first.
 */
using System.Collections.Generic;
using Brisalia.Commons.Cache;
using Brisalia.Commons.Web;

namespace Brisalia.Commons.Client.Http
{
    public static class IGlobalExceptionHandlerExtension
    {
        /// <summary>
        /// Each call adds another subscription, so installing twice appends the same entries twice.
        /// </summary>
        public static void InstallHttpResponseExceptionInfoProvider(this IGlobalExceptionHandler handler)
        {
            handler.BeforeExceptionInfoFormat += (ex, ctx, info) =>
            {
                if (ex is HttpResponseException)
                {
                    HttpResponseException responseException = (HttpResponseException) ex;

                    ExtendInfo(info, responseException.ResponseData);
                }
            };
        }

        public static void ExtendInfo(IList<KeyValuePair<string, string>> info, dynamic data)
        {
            if (data != null)
            {
                string message = data.Message;
                // Tries a lowercase 'message' member when 'Message' is null or empty.
                if (string.IsNullOrEmpty(message)) message = data.message;
                string exceptionType = data.ExceptionType;
                string stackTrace = data.StackTrace;

                if (!string.IsNullOrWhiteSpace(exceptionType)) info.Add(new KeyValuePair<string, string>("RemoteExceptionType", exceptionType));
                if (!string.IsNullOrWhiteSpace(message)) info.Add(new KeyValuePair<string, string>("RemoteExceptionMessage", message));
                if (!string.IsNullOrWhiteSpace(stackTrace)) info.Add(new KeyValuePair<string, string>("RemoteStackTrace", stackTrace));

                // An empty pair separates each level's entries, and it is added even when none of
                // the three fields was present.
                info.Add(new KeyValuePair<string, string>(string.Empty, string.Empty));

                var inner = data.InnerException;

                if (inner != null)
                {
                    ExtendInfo(info, inner);
                }

                // InnerException and InnerExceptions are both followed when present, the single
                // one first, then each item in order.
                var inners = data.InnerExceptions;

                if (inners != null)
                {
                    foreach (var ex in inners)
                    {
                        ExtendInfo(info, ex);
                    }
                }
            }
        }
    }
}
