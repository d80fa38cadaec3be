/*
 * Decides whether a response succeeded, reads bodies into typed objects with ReadAsAsync, and
 * turns a failed response into an HttpResponseException. That exception carries whatever body
 * could be parsed, or null. All members except CreateException are virtual and can be overridden.
 */
namespace Brisalia.Commons.Client.Http {
    using System;
    using System.Net.Http;
    using System.Threading.Tasks;
    using System.Threading;

    public class DefaultHttpResponseMessageHandler : IHttpResponseMessageHandler {
        /// <summary>
        /// True only for status codes 200 through 299.
        /// </summary>
        public virtual bool IsSuccess(HttpResponseMessage response) {
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Any failure while reading the body is swallowed, so obj stays null and the exception is
        /// still built from the response alone.
        /// </summary>
        public virtual async Task<Exception> ParseExceptionFromMessage(HttpResponseMessage response) {
            dynamic obj = null;
            try {
                obj = await ParseMessage<dynamic>(response);
            }
            catch {
            }
            return CreateException(response, obj);
        }

        private static Exception CreateException(HttpResponseMessage response, dynamic obj) {
            return new HttpResponseException(response, obj);
        }

        public virtual async Task<Exception> ParseExceptionFromMessage(HttpResponseMessage response, CancellationToken ct) {
            dynamic obj = null;
            try {
                obj = await ParseMessage<dynamic>(response, ct);
            }
            catch (OperationCanceledException) {
                throw;
            }
            catch {
            }
            return CreateException(response, obj);
        }

        /// <summary>
        /// The body is deserialized to T by the formatters available to ReadAsAsync, chosen by the
        /// content's media type.
        /// </summary>
        public virtual async Task<T> ParseMessage<T>(HttpResponseMessage response) {
            return await response.Content.ReadAsAsync<T>();
        }

        public virtual async Task<T> ParseMessage<T>(HttpResponseMessage response, CancellationToken ct) {
            return await response.Content.ReadAsAsync<T>(ct);
        }
    }
}
