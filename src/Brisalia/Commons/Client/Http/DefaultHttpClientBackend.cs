/*
 * Adapts the IHttpBackend calls to an IHttpSafeBackend. Every send method builds a lambda that
 * runs the matching call on an HttpClient and hands it to the safe backend. The methods come in
 * sync and async, typed and void, and JSON and multipart forms. The safe backend supplies the
 * shared client and retries on socket or disposed-client errors. No request state is kept here;
 * the only field is the safe backend, which this instance disposes.
 */
namespace Brisalia.Commons.Client.Http {
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Threading.Tasks;
    using System.Threading;
    using System;

    public class DefaultHttpClientBackend : IHttpBackend, IDisposable {
        readonly IHttpSafeBackend _safeBackend;

        /// <summary>
        /// A null argument falls back to a new DefaultHttpSafeBackend, which creates clients with a
        /// five-second timeout unless its factory is changed.
        /// </summary>
        public DefaultHttpClientBackend(IHttpSafeBackend safeBackend = null) {
            if (safeBackend == null)
                safeBackend = new DefaultHttpSafeBackend();
            _safeBackend = safeBackend;
        }

        /// <summary>
        /// Disposes the safe backend even when the caller supplied it, so a safe backend passed in
        /// here should not be used again after this instance is disposed.
        /// </summary>
        public void Dispose() {
            _safeBackend.Dispose();
        }

        /// <summary>
        /// Each attempt runs the lambda on the client the safe backend holds at that moment. After
        /// a socket error, the same message is sent again on a freshly created client.
        /// </summary>
        public async Task<HttpResponseMessage> SendHttpMessage(HttpRequestMessage message, CancellationToken ct) {
            return await _safeBackend.SafeHttpClientExecute<HttpResponseMessage>(async (client) => await client.SendAsync(message, ct));
        }

        public HttpResponseMessage SendHttpMessageSync(HttpRequestMessage message) {
            // The sync variants hand a plain function to the safe backend's blocking retry loop,
            // which retries on the calling thread.
            return _safeBackend.SafeHttpClientExecuteSync<HttpResponseMessage>((client) => client.SendMessageSync(message));
        }

        public async Task<T> SendJsonMessage<T>(HttpMethod method, Uri uri, object data, IHttpResponseMessageHandler responseMessageHandler, IEnumerable<KeyValuePair<string, string>> headers, CancellationToken ct) {
            // Typed results go through SafeHttpClientExecute, which retries straight away after
            // either kind of retryable error.
            return await _safeBackend.SafeHttpClientExecute(async (client) => await client.SendJsonMessage<T>(method, uri, data, responseMessageHandler, headers, ct));
        }

        public T SendJsonMessageSync<T>(HttpMethod method, Uri uri, object data, IHttpResponseMessageHandler responseMessageHandler, IEnumerable<KeyValuePair<string, string>> headers) {
            return _safeBackend.SafeHttpClientExecuteSync<T>((client) => client.SendJsonMessageSync<T>(method, uri, data, responseMessageHandler, headers));
        }

        public async Task SendJsonMessageVoid(HttpMethod method, Uri uri, object data, IHttpResponseMessageHandler responseMessageHandler, IEnumerable<KeyValuePair<string, string>> headers, CancellationToken ct) {
            // Void variants go through SafeHttpClientExecuteVoid, which waits 500 ms before
            // retrying after a disposed-client error.
            await _safeBackend.SafeHttpClientExecuteVoid(async (client) => await client.SendJsonMessageVoid(method, uri, data, responseMessageHandler, headers, ct));
        }

        public void SendJsonMessageVoidSync(HttpMethod method, Uri uri, object data, IHttpResponseMessageHandler responseMessageHandler, IEnumerable<KeyValuePair<string, string>> headers) {
            _safeBackend.SafeHttpClientExecuteVoidSync((client) => client.SendJsonMessageVoidSync(method, uri, data, responseMessageHandler, headers));
        }

        public async Task<T> SendMultipartMessage<T>(HttpMethod method, Uri uri, IEnumerable<KeyValuePair<string, object>> multipartData, IHttpResponseMessageHandler responseMessageHandler, IEnumerable<KeyValuePair<string, string>> headers, CancellationToken ct) {
            // Multipart calls split the same way as the JSON ones: typed results retry at once,
            // and void ones pause after disposed-client errors.
            return await _safeBackend.SafeHttpClientExecute(async (client) => await client.SendMultipartMessage<T>(method, uri, multipartData, responseMessageHandler, headers, ct));
        }

        public T SendMultipartMessageSync<T>(HttpMethod method, Uri uri, IEnumerable<KeyValuePair<string, object>> multipartData, IHttpResponseMessageHandler responseMessageHandler, IEnumerable<KeyValuePair<string, string>> headers) {
            return _safeBackend.SafeHttpClientExecuteSync<T>((client) => client.SendMultipartMessageSync<T>(method, uri, multipartData, responseMessageHandler, headers));
        }

        public async Task SendMultipartMessageVoid(HttpMethod method, Uri uri, IEnumerable<KeyValuePair<string, object>> multipartData, IHttpResponseMessageHandler responseMessageHandler, IEnumerable<KeyValuePair<string, string>> headers, CancellationToken ct) {
            await _safeBackend.SafeHttpClientExecuteVoid(async (client) => await client.SendMultipartMessageVoid(method, uri, multipartData, responseMessageHandler, headers, ct));
        }

        public void SendMultipartMessageVoidSync(HttpMethod method, Uri uri, IEnumerable<KeyValuePair<string, object>> multipartData, IHttpResponseMessageHandler responseMessageHandler, IEnumerable<KeyValuePair<string, string>> headers) {
            _safeBackend.SafeHttpClientExecuteVoidSync((client) => client.SendMultipartMessageVoidSync(method, uri, multipartData, responseMessageHandler, headers));
        }
    }
}
