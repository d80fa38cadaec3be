/*
 * Extension methods that send HTTP requests with a JSON or multipart form body and turn the
 * responses into typed results or exceptions. The per-verb helpers only choose an HttpMethod and
 * forward to SendJsonMessage, SendJsonMessageVoid or their blocking Sync counterparts, and string
 * addresses are converted with new Uri first. Each send builds a request that accepts
 * application/json, adds the caller's headers and an optional body, and sends it. The response
 * then goes to an IHttpResponseMessageHandler, which decides whether it succeeded and either
 * parses the body into T or builds the exception to throw. When no handler is passed, the shared
 * DEFAULT_MESSAGE_HANDLER is used, and failures after the request is built reach callers of the
 * Send methods as HttpRequestException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Brisalia;

namespace Brisalia.Commons.Client.Http {
    public static class HttpClientExtension {
        /// <summary>
        /// InterpretAs and Validate use this single static instance whenever the caller passes a
        /// null handler, so any state it keeps is shared by every such call, including concurrent
        /// ones.
        /// </summary>
        public static readonly IHttpResponseMessageHandler DEFAULT_MESSAGE_HANDLER = new
            DefaultHttpResponseMessageHandler();

        #region Async Usage

        /// <summary>
        /// Sends a GET with no body and parses the response into T. The token is forwarded, and
        /// because SendJsonMessage catches every exception, a cancellation reaches the caller as an
        /// HttpRequestException wrapping the OperationCanceledException.
        /// </summary>
        public static Task<T> GetForJson<T>(this HttpClient client, Uri uri,
            IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null,
            CancellationToken ct = default(CancellationToken)) {
            return client.SendJsonMessage<T>(HttpMethod.Get, uri, null, responseMessageHandler, headers, ct);
        }

        /// <summary>
        /// data is the second positional parameter and has type object. A handler passed
        /// positionally here is serialized as the JSON body, so pass responseMessageHandler by
        /// name.
        /// </summary>
        public static Task<T> PostForJson<T>(this HttpClient client, Uri uri,
            object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null,
            CancellationToken ct = default(CancellationToken)) {
            return client.SendJsonMessage<T>(HttpMethod.Post, uri, data, responseMessageHandler, headers, ct);
        }

        /// <summary>
        /// Same body rules as PostForJson. A null data sends a PUT with no content.
        /// </summary>
        public static Task<T> PutForJson<T>(this HttpClient client, Uri uri,
            object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null,
            CancellationToken ct = default(CancellationToken)) {
            return client.SendJsonMessage<T>(HttpMethod.Put, uri, data, responseMessageHandler, headers, ct);
        }

        /// <summary>
        /// This overload has no data parameter, so a handler passed positionally binds here, since
        /// its exact type is a better match than object in the overload below.
        /// </summary>
        public static Task<T> DeleteForJson<T>(this HttpClient client, Uri uri,
            IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null,
            CancellationToken ct = default(CancellationToken)) {
            return client.SendJsonMessage<T>(HttpMethod.Delete, uri, null, responseMessageHandler, headers, ct);
        }

        /// <summary>
        /// Here data is required, so DELETE can carry a JSON body. Any second argument that is not
        /// an IHttpResponseMessageHandler lands here and is serialized.
        /// </summary>
        public static Task<T> DeleteForJson<T>(this HttpClient client, Uri uri,
            object data, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null,
            CancellationToken ct = default(CancellationToken)) {
            return client.SendJsonMessage<T>(HttpMethod.Delete, uri, data, responseMessageHandler, headers, ct);
        }

        /// <summary>
        /// Sends OPTIONS with no body. The allowed-methods answer is only available through T, so
        /// pass HttpResponseMessage as T to read headers, because InterpretAs returns the response
        /// itself for that type.
        /// </summary>
        public static Task<T> OptionsForJson<T>(this HttpClient client, Uri uri,
            IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null,
            CancellationToken ct = default(CancellationToken)) {
            return client.SendJsonMessage<T>(HttpMethod.Options, uri, null, responseMessageHandler, headers, ct);
        }

        #endregion

        #region Sync Usage

        /// <summary>
        /// Blocking variants have no token parameter, so the request runs until it completes or the
        /// client's own Timeout ends it.
        /// </summary>
        public static T GetForJsonSync<T>(this HttpClient client, Uri uri,
            IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null) {
            return client.SendJsonMessageSync<T>(HttpMethod.Get, uri, null, responseMessageHandler, headers);
        }

        /// <summary>
        /// As with PostForJson, pass the handler by name, or it becomes the serialized body.
        /// </summary>
        public static T PostForJsonSync<T>(this HttpClient client, Uri uri,
            object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null) {
            return client.SendJsonMessageSync<T>(HttpMethod.Post, uri, data, responseMessageHandler, headers);
        }

        public static T PutForJsonSync<T>(this HttpClient client, Uri uri,
            object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null) {
            return client.SendJsonMessageSync<T>(HttpMethod.Put, uri, data, responseMessageHandler, headers);
        }

        public static T DeleteForJsonSync<T>(this HttpClient client, Uri uri,
            IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null) {
            return client.SendJsonMessageSync<T>(HttpMethod.Delete, uri, null, responseMessageHandler, headers);
        }

        public static T DeleteForJsonSync<T>(this HttpClient client, Uri uri,
            object data, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null) {
            return client.SendJsonMessageSync<T>(HttpMethod.Delete, uri, data, responseMessageHandler, headers);
        }

        public static T OptionsForJsonSync<T>(this HttpClient client, Uri uri,
            IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null) {
            return client.SendJsonMessageSync<T>(HttpMethod.Options, uri, null, responseMessageHandler, headers);
        }

        #endregion

        #region Async Usage

        /// <summary>
        /// String overloads go through new Uri(uri), which accepts only absolute addresses. A
        /// relative path such as "items/5" throws UriFormatException before any request is made,
        /// and that exception is not wrapped. Use the Uri overloads for relative addresses that
        /// HttpClient resolves against its BaseAddress.
        /// </summary>
        public static Task<T> GetForJson<T>(this HttpClient client, string uri,
            IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null,
            CancellationToken ct = default(CancellationToken)) {
            return client.SendJsonMessage<T>(HttpMethod.Get, uri, null, responseMessageHandler, headers, ct);
        }

        public static Task<T> PostForJson<T>(this HttpClient client, string uri,
            object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null,
            CancellationToken ct = default(CancellationToken)) {
            return client.SendJsonMessage<T>(HttpMethod.Post, uri, data, responseMessageHandler, headers, ct);
        }

        public static Task<T> PutForJson<T>(this HttpClient client, string uri,
            object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null,
            CancellationToken ct = default(CancellationToken)) {
            return client.SendJsonMessage<T>(HttpMethod.Put, uri, data, responseMessageHandler, headers, ct);
        }

        public static Task<T> DeleteForJson<T>(this HttpClient client, string uri,
            IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null,
            CancellationToken ct = default(CancellationToken)) {
            return client.SendJsonMessage<T>(HttpMethod.Delete, uri, null, responseMessageHandler, headers, ct);
        }

        public static Task<T> OptionsForJson<T>(this HttpClient client, string uri,
            IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null,
            CancellationToken ct = default(CancellationToken)) {
            return client.SendJsonMessage<T>(HttpMethod.Options, uri, null, responseMessageHandler, headers, ct);
        }

        #endregion

        #region Sync Usage

        /// <summary>
        /// Blocking and string-address rules combined: absolute addresses only, no cancellation,
        /// and exceptions unwrapped from AggregateException by SendJsonMessageSync.
        /// </summary>
        public static T GetForJsonSync<T>(this HttpClient client, string uri,
            IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null) {
            return client.SendJsonMessageSync<T>(HttpMethod.Get, uri, null, responseMessageHandler, headers);
        }

        public static T PostForJsonSync<T>(this HttpClient client, string uri,
            object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null) {
            return client.SendJsonMessageSync<T>(HttpMethod.Post, uri, data, responseMessageHandler, headers);
        }

        public static T PutForJsonSync<T>(this HttpClient client, string uri,
            object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null) {
            return client.SendJsonMessageSync<T>(HttpMethod.Put, uri, data, responseMessageHandler, headers);
        }

        public static T DeleteForJsonSync<T>(this HttpClient client, string uri,
            IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null) {
            return client.SendJsonMessageSync<T>(HttpMethod.Delete, uri, null, responseMessageHandler, headers);
        }

        public static T OptionsForJsonSync<T>(this HttpClient client, string uri,
            IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null) {
            return client.SendJsonMessageSync<T>(HttpMethod.Options, uri, null, responseMessageHandler, headers);
        }

        #endregion

        #region Void Calls

        /// <summary>
        /// The void calls check the response with the handler's IsSuccess and throw its parsed
        /// exception on failure, but never read the body into a value. None of these overloads
        /// accepts a cancellation token.
        /// </summary>
        public static Task Post(this HttpClient client, string uri,
            object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null) {
            return client.SendJsonMessageVoid(HttpMethod.Post, uri, data, responseMessageHandler, headers);
        }

        public static Task Put(this HttpClient client, string uri,
            object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null) {
            return client.SendJsonMessageVoid(HttpMethod.Put, uri, data, responseMessageHandler, headers);
        }

        public static Task Delete(this HttpClient client, string uri,
            IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null) {
            return client.SendJsonMessageVoid(HttpMethod.Delete, uri, null, responseMessageHandler, headers);
        }
        /// <summary>
        /// DELETE with a required JSON body, addressed by an absolute string.
        /// </summary>
        public static Task Delete(this HttpClient client, string uri,
            object data, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null) {
            return client.SendJsonMessageVoid(HttpMethod.Delete, uri, data, responseMessageHandler, headers);
        }

        public static Task Post(this HttpClient client, Uri uri, object data = null,
            IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null) {
            return client.SendJsonMessageVoid(HttpMethod.Post, uri, data, responseMessageHandler, headers);
        }

        public static Task Put(this HttpClient client, Uri uri, object data = null,
            IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null) {
            return client.SendJsonMessageVoid(HttpMethod.Put, uri, data, responseMessageHandler, headers);
        }

        public static Task Delete(this HttpClient client, Uri uri,
            IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null) {
            return client.SendJsonMessageVoid(HttpMethod.Delete, uri, null, responseMessageHandler, headers);
        }

        public static Task Delete(this HttpClient client, Uri uri,
            object data, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null) {
            return client.SendJsonMessageVoid(HttpMethod.Delete, uri, data, responseMessageHandler, headers);
        }

        /// <summary>
        /// Blocks the calling thread. The void sync set pairs PostSync, PutSync and DeleteSync with
        /// both string and Uri forms, but offers no DELETE that takes a body.
        /// </summary>
        public static void PostSync(this HttpClient client, string uri,
            object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null) {
            client.SendJsonMessageVoidSync(HttpMethod.Post, uri, data, responseMessageHandler, headers);
        }

        public static void PutSync(this HttpClient client, Uri uri, object data = null,
            IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null) {
            client.SendJsonMessageVoidSync(HttpMethod.Put, uri, data, responseMessageHandler, headers);
        }

        public static void DeleteSync(this HttpClient client, Uri uri,
            IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null) {
            client.SendJsonMessageVoidSync(HttpMethod.Delete, uri, null, responseMessageHandler, headers);
        }

        public static void PostSync(this HttpClient client, Uri uri, object data = null,
            IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null) {
            client.SendJsonMessageVoidSync(HttpMethod.Post, uri, data, responseMessageHandler, headers);
        }

        public static void PutSync(this HttpClient client, string uri, object data = null,
            IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null) {
            client.SendJsonMessageVoidSync(HttpMethod.Put, uri, data, responseMessageHandler, headers);
        }

        public static void DeleteSync(this HttpClient client, string uri,
            IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null) {
            client.SendJsonMessageVoidSync(HttpMethod.Delete, uri, null, responseMessageHandler, headers);
        }
        #endregion

        #region Json Usage

        #region Sync handling

        /// <summary>
        /// Task.Run moves the async work to the thread pool, so its awaits do not try to resume on
        /// the caller's synchronization context while .Result blocks that context. Blocking there
        /// directly could deadlock a UI or classic ASP.NET thread.
        /// </summary>
        public static T SendJsonMessageSync<T>(this HttpClient client, HttpMethod method, Uri uri,
            object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null) {
            try {
                return Task.Run(async () =>
                    await client.SendJsonMessage<T>(method, uri, data, responseMessageHandler, headers))
                    .Result;
            } catch (AggregateException ae) {
                // .Result wraps the failure in an AggregateException. Rethrowing its
                // InnerException gives callers the same HttpRequestException the async path would
                // produce.
                if (ae.InnerException != null)
                    throw ae.InnerException;
                throw ae.InnerExceptions.First();
            }
        }

        /// <summary>
        /// Same thread-pool blocking pattern as SendJsonMessageSync, but for calls that only
        /// validate the response.
        /// </summary>
        public static void SendJsonMessageVoidSync(this HttpClient client, HttpMethod method, Uri uri,
            object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null) {
            try {
                Task.Run(async () =>
                    await client.SendJsonMessageVoid(method, uri, data, responseMessageHandler, headers)
                ).Wait();
            } catch (AggregateException ae) {
                if (ae.InnerException != null)
                    throw ae.InnerException;
                throw ae.InnerExceptions.First();
            }
        }

        /// <summary>
        /// new Uri runs here on the caller's thread, so an invalid or relative string throws
        /// UriFormatException directly, not inside an AggregateException.
        /// </summary>
        public static void SendJsonMessageVoidSync(this HttpClient client,
            HttpMethod method, string uri, object data = null,
            IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null) {
            SendJsonMessageVoidSync(client, method, new Uri(uri), data, responseMessageHandler, headers);
        }

        /// <summary>
        /// Converts the string before the task is created. A null uri throws ArgumentNullException
        /// synchronously instead of through the returned task.
        /// </summary>
        public static Task<T> SendJsonMessage<T>(this HttpClient client, HttpMethod method, string uri,
            object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null,
            CancellationToken ct = default(CancellationToken)) {
            return SendJsonMessage<T>(client, method, new Uri(uri), data, responseMessageHandler, headers, ct);
        }

        public static T SendJsonMessageSync<T>(this HttpClient client, HttpMethod method, string uri,
            object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null) {
            return SendJsonMessageSync<T>(client, method, new Uri(uri), data, responseMessageHandler, headers);
        }

        #endregion

        /// <summary>
        /// Core path for typed JSON calls: build the request, attach the body, send, then let
        /// InterpretAs validate and parse. Every exception from the send or the interpretation,
        /// including handler-built ones and cancellations, is passed through WrapException.
        /// </summary>
        public static async Task<T> SendJsonMessage<T>(this HttpClient client,
            HttpMethod method, Uri uri,
            object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null,
            CancellationToken ct = default(CancellationToken)) {
            var message = CreateRequestMessage(method, uri, headers);
            // Serialization runs outside the try. An object Json.NET cannot serialize, such as one
            // with a reference loop under default settings, throws JsonSerializationException
            // unwrapped.
            SetContent(data, message);

            try {
                var response = await SendRequest(client, ct, message);
                // InterpretAs swaps a null handler for DEFAULT_MESSAGE_HANDLER, so the caller's
                // null is acceptable here.
                return await response.InterpretAs<T>(responseMessageHandler, ct);
            } catch (Exception ex) {
                throw WrapException(message, ex);
            }
        }


        /// <summary>
        /// Blocking multipart send. Unlike the JSON sync path, the multipart data is consumed on
        /// the pool thread, so an error from a null part value also arrives through the
        /// AggregateException unwrapping.
        /// </summary>
        public static T SendMultipartMessageSync<T>(this HttpClient client,
            HttpMethod method, Uri uri,
            IEnumerable<KeyValuePair<string, object>> multipartData,
            IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null) {
            try {
                return Task.Run(async () =>
                    await client.SendMultipartMessage<T>(method, uri, multipartData, responseMessageHandler, headers)
                ).Result;
            } catch (AggregateException ae) {
                if (ae.InnerException != null)
                    throw ae.InnerException;
                throw ae.InnerExceptions.First();
            }
        }

        public static void SendMultipartMessageVoidSync(this HttpClient client,
            HttpMethod method, Uri uri,
            IEnumerable<KeyValuePair<string, object>> multipartData,
            IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null) {
            try {
                Task.Run(async () =>
                    await client.SendMultipartMessageVoid(method, uri, multipartData, responseMessageHandler, headers)
                ).Wait();
            } catch (AggregateException ae) {
                if (ae.InnerException != null)
                    throw ae.InnerException;
                throw ae.InnerExceptions.First();
            }
        }

        /// <summary>
        /// Sends multipart/form-data built from name/value pairs. Each value becomes a part through
        /// GetContent: streams are streamed, HttpContent is used as given, and anything else is
        /// JSON. The response is then validated and parsed like a JSON call.
        /// </summary>
        public static async Task<T> SendMultipartMessage<T>(this HttpClient client,
            HttpMethod method, Uri uri,
            IEnumerable<KeyValuePair<string, object>> multipartData,
            IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null,
            CancellationToken ct = default(CancellationToken)) {
            var message = CreateRequestMessage(method, uri, headers);
            // The boundary is ten dashes followed by the 32 hex digits of a new GUID, so it
            // differs on every request. Disposing the multipart content at the end of the using
            // block also disposes the parts added to it, including HttpContent objects the caller
            // passed in.
            using (var content = new MultipartFormDataContent($"----------{Guid.NewGuid():N}")) {
                message.Content = content;
                // Runs before the try, so a null multipartData or a null part value throws
                // unwrapped.
                AddMultipartContent(multipartData, content);

                try {
                    // The response is parsed inside the using block, so the request content is
                    // still alive for the whole exchange.
                    var response = await SendRequest(client, ct, message);
                    return await response.InterpretAs<T>(responseMessageHandler, ct);
                } catch (Exception ex) {
                    throw WrapException(message, ex);
                }
            }
        }

        /// <summary>
        /// Multipart counterpart of SendJsonMessageVoid: validates the response and discards any
        /// body.
        /// </summary>
        public static async Task SendMultipartMessageVoid(this HttpClient client,
            HttpMethod method, Uri uri,
            IEnumerable<KeyValuePair<string, object>> multipartData,
            IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null,
            CancellationToken ct = default(CancellationToken)) {
            var message = CreateRequestMessage(method, uri, headers);
            using (var content = new MultipartFormDataContent($"----------{Guid.NewGuid():N}")) {
                message.Content = content;
                AddMultipartContent(multipartData, content);

                try {
                    var response = await SendRequest(client, ct, message);
                    await response.Validate(responseMessageHandler, ct);
                } catch (Exception ex) {
                    throw WrapException(message, ex);
                }
            }
        }

        /// <summary>
        /// An HttpRequestException is returned unchanged so it is never nested twice. Any other
        /// exception becomes the inner exception of a new one built from the request message.
        /// </summary>
        private static HttpRequestException WrapException(HttpRequestMessage message, Exception ex) {
            return ex as HttpRequestException ?? new HttpRequestException(message, ex);
        }

        /// <summary>
        /// Headers are applied after the JSON Accept value, so a caller-supplied Accept header adds
        /// a second value rather than replacing application/json.
        /// </summary>
        private static HttpRequestMessage CreateRequestMessage(HttpMethod method, Uri uri,
            IEnumerable<KeyValuePair<string, string>> headers) {
            var httpMessage = new HttpRequestMessage(method, uri);
            httpMessage.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            ApplyHeaders(httpMessage, headers);
            return httpMessage;
        }

        /// <summary>
        /// Parts are added in enumeration order. Add with only a name creates a form field without
        /// a filename, and duplicate keys create separate parts with the same name.
        /// </summary>
        private static void AddMultipartContent(IEnumerable<KeyValuePair<string, object>> multipartData,
            MultipartFormDataContent content) {
            foreach (var item in multipartData) {
                var data = item.Value;

                // GetContent returns null for a null value, which MultipartFormDataContent.Add
                // rejects with ArgumentNullException, so every part needs a non-null value.
                var httpContent = GetContent(data);
                content.Add(httpContent, item.Key);
            }
        }

        /// <summary>
        /// Returns null only when data is null. Callers use that null to mean no body.
        /// </summary>
        private static HttpContent GetContent(object data) {
            HttpContent httpContent = null;
            if (data != null) {
                // Checked before HttpContent so that raw streams are sent as bytes, not
                // serialized. The stream is read from its current position when the request is
                // sent.
                if (data is Stream) {
                    httpContent = new StreamContent((Stream) data);
                } else if (data is HttpContent) {
                    httpContent = (HttpContent) data;
                } else {
                    // Every other value, including a plain string, goes through JSON
                    // serialization. The string abc is sent as "abc" with the quotes, and the
                    // number 5 as 5. To send raw text, pass a StringContent.
                    httpContent = new StringContent(JsonConvert.SerializeObject(data),
                        Encoding.UTF8, "application/json");
                }
            }

            return httpContent;
        }

        /// <summary>
        /// Validation always comes first, so T is parsed only from responses the handler considers
        /// successful. Otherwise the handler's exception is thrown and parsing never runs.
        /// </summary>
        public static async Task<T> InterpretAs<T>(this HttpResponseMessage response,
            IHttpResponseMessageHandler responseMessageHandler = null,
            CancellationToken ct = default(CancellationToken)) {
            if (responseMessageHandler == null)
                responseMessageHandler = DEFAULT_MESSAGE_HANDLER;

            await response.Validate(responseMessageHandler, ct);

            // Asking for HttpResponseMessage skips parsing and returns the validated response
            // itself. Callers then own it and can read status, headers and body.
            if (typeof (T) == typeof (HttpResponseMessage))
                return (T) (object) response;

            return await ParseMessage<T>(responseMessageHandler, ct,
                response);
        }

        /// <summary>
        /// Blocking wrapper with no token. It rethrows the first inner exception. Called directly,
        /// outside the Send methods, handler exceptions are not wrapped in HttpRequestException.
        /// </summary>
        public static T InterpretAsSync<T>(this HttpResponseMessage response,
            IHttpResponseMessageHandler responseMessageHandler = null) {
            try {
                return Task.Run(async () =>
                    await response.InterpretAs<T>(responseMessageHandler)).Result;
            } catch (AggregateException ae) {
                throw ae.InnerExceptions.First();
            }
        }

        /// <summary>
        /// Throws the handler-built exception for a non-success response and returns normally
        /// otherwise. The response body is not consumed unless the handler reads it.
        /// </summary>
        public static void ValidateSync(this HttpResponseMessage response,
            IHttpResponseMessageHandler responseMessageHandler = null) {
            try {
                Task.Run(async () => {
                    await response.Validate(responseMessageHandler);
                }).Wait();
            } catch (AggregateException ae) {
                throw ae.InnerExceptions.First();
            }
        }

        /// <summary>
        /// Sends the message as given: no Accept header is added, no handler runs, and a
        /// non-success status is returned, not thrown. Failures are not unwrapped, so they arrive
        /// as AggregateException.
        /// </summary>
        public static HttpResponseMessage SendMessageSync(this HttpClient self, HttpRequestMessage message) => Task.Run(async () => await self.SendAsync(message)).Result;

        public static Task SendJsonMessageVoid(this HttpClient client, HttpMethod method, string uri, object data = null,
            IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null,
            CancellationToken ct = default(CancellationToken)) {
            // new Uri runs before the task exists, so a bad string fails synchronously with
            // UriFormatException.
            return client.SendJsonMessageVoid(method, new Uri(uri), data, responseMessageHandler, headers, ct);
        }

        /// <summary>
        /// Same build, send and wrap sequence as SendJsonMessage, but the response only goes
        /// through Validate and is never parsed.
        /// </summary>
        public static async Task SendJsonMessageVoid(this HttpClient client, HttpMethod method, Uri uri,
            object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null,
            CancellationToken ct = default(CancellationToken)) {
            var message = CreateRequestMessage(method, uri, headers);
            SetContent(data, message);

            try {
                var response = await SendRequest(client, ct, message);
                await response.Validate(responseMessageHandler, ct);
            } catch (Exception ex) {
                throw WrapException(message, ex);
            }
        }

        /// <summary>
        /// With null data, Content stays unset, so a GET or a bodiless DELETE carries no body and
        /// no Content-Type.
        /// </summary>
        private static void SetContent(object data, HttpRequestMessage message) {
            HttpContent httpContent = GetContent(data);
            if (httpContent != null) {
                message.Content = httpContent;
            }
        }

        /// <summary>
        /// The handler alone decides success through IsSuccess. The response status code is never
        /// checked directly, so a handler may accept or reject any status.
        /// </summary>
        public static async Task Validate(this HttpResponseMessage response,
            IHttpResponseMessageHandler responseMessageHandler = null,
            CancellationToken ct = default(CancellationToken)) {
            if (responseMessageHandler == null)
                responseMessageHandler = DEFAULT_MESSAGE_HANDLER;

            if (!responseMessageHandler.IsSuccess(response))
                await ThrowResponseException(responseMessageHandler, ct, response);
        }

        /// <summary>
        /// The handler builds the exception, possibly from the response body, and this method
        /// throws it. If the handler returns null, the throw statement raises
        /// NullReferenceException instead.
        /// </summary>
        private static async Task ThrowResponseException(IHttpResponseMessageHandler responseMessageHandler,
            CancellationToken ct,
            HttpResponseMessage response) {
            Exception parsedException;
            // The default token equals CancellationToken.None, so an uncancellable token always
            // uses the handler overload without a token. The same test is used in ParseMessage and
            // SendRequest.
            if (ct != default(CancellationToken)) {
                parsedException = await responseMessageHandler.ParseExceptionFromMessage(response, ct);
            } else {
                parsedException = await responseMessageHandler.ParseExceptionFromMessage(response);
            }

            throw parsedException;
        }

        /// <summary>
        /// The handler passed in is never null here, because InterpretAs has already replaced null
        /// with DEFAULT_MESSAGE_HANDLER.
        /// </summary>
        private static Task<T> ParseMessage<T>(IHttpResponseMessageHandler responseMessageHandler,
            CancellationToken ct, HttpResponseMessage response) {
            if (ct != default(CancellationToken))
                return responseMessageHandler.ParseMessage<T>(response, ct);
            return responseMessageHandler.ParseMessage<T>(response);
        }

        /// <summary>
        /// Both SendAsync overloads use the default completion option, which buffers the whole
        /// response body before returning. The handler can therefore read the content after the
        /// network exchange has finished.
        /// </summary>
        private static async Task<HttpResponseMessage> SendRequest(HttpClient client, CancellationToken ct,
            HttpRequestMessage message) {
            HttpResponseMessage response;
            if (ct != default(CancellationToken)) {
                response = await client.SendAsync(message, ct);
            } else {
                response = await client.SendAsync(message);
            }
            return response;
        }

        /// <summary>
        /// TryAddWithoutValidation neither throws nor checks header values. Names that belong to
        /// content headers, such as Content-Type, are rejected silently on request headers, so they
        /// never reach the request. A repeated key appends another value to that header.
        /// </summary>
        public static void ApplyHeaders(this HttpRequestMessage httpMessage,
            IEnumerable<KeyValuePair<string, string>> headers) {
            if (headers != null) {
                foreach (var header in headers) {
                    httpMessage.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
        }

        #endregion
    }
}
