/*
 * Declares the client's request-sending contract: JSON bodies, multipart parts or a ready-made
 * HttpRequestMessage, each offered as an awaitable method with a CancellationToken and as a
 * blocking Sync twin without one. Typed variants return a T and Void variants return nothing. JSON
 * and multipart calls also take an IHttpResponseMessageHandler and extra headers as string pairs.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Brisalia.Commons.Client.Http {
    public interface IHttpBackend {
        Task<T> SendJsonMessage<T>(HttpMethod method, Uri uri, object data, IHttpResponseMessageHandler responseMessageHandler, IEnumerable<KeyValuePair<string, string>> headers, CancellationToken ct);
        T SendJsonMessageSync<T>(HttpMethod method, Uri uri, object data, IHttpResponseMessageHandler responseMessageHandler, IEnumerable<KeyValuePair<string, string>> headers);

        Task SendJsonMessageVoid(HttpMethod method, Uri uri, object data, IHttpResponseMessageHandler responseMessageHandler, IEnumerable<KeyValuePair<string, string>> headers, CancellationToken ct);
        void SendJsonMessageVoidSync(HttpMethod method, Uri uri, object data, IHttpResponseMessageHandler responseMessageHandler, IEnumerable<KeyValuePair<string, string>> headers);

        /// <summary>
        /// Multipart parts are given as name/value pairs whose values are typed only as object.
        /// </summary>
        T SendMultipartMessageSync<T>(HttpMethod method, Uri uri, IEnumerable<KeyValuePair<string, object>> multipartData, IHttpResponseMessageHandler responseMessageHandler, IEnumerable<KeyValuePair<string, string>> headers);
        void SendMultipartMessageVoidSync(HttpMethod method, Uri uri, IEnumerable<KeyValuePair<string, object>> multipartData, IHttpResponseMessageHandler responseMessageHandler, IEnumerable<KeyValuePair<string, string>> headers);

        Task SendMultipartMessageVoid(HttpMethod method, Uri uri, IEnumerable<KeyValuePair<string, object>> multipartData, IHttpResponseMessageHandler responseMessageHandler, IEnumerable<KeyValuePair<string, string>> headers, CancellationToken ct);
        Task<T> SendMultipartMessage<T>(HttpMethod method, Uri uri, IEnumerable<KeyValuePair<string, object>> multipartData, IHttpResponseMessageHandler responseMessageHandler, IEnumerable<KeyValuePair<string, string>> headers, CancellationToken ct);

        /// <summary>
        /// Unlike the other members, the raw send takes no response handler and hands the
        /// HttpResponseMessage back for the caller to inspect.
        /// </summary>
        Task<HttpResponseMessage> SendHttpMessage(HttpRequestMessage message, CancellationToken ct);
        HttpResponseMessage SendHttpMessageSync(HttpRequestMessage message);
    }
}
