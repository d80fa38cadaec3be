/*
 * Exposes a static facade that forwards JSON, multipart and typed or untyped send requests to a
 * replaceable IHttpBackend, plus a nested group class that forwards the same calls to one backend
 * fixed when the group is created. The convenience verbs (GetForJson, PostForJson, Post,
 * DeleteSync and the rest) only choose an HttpMethod and, where the verb has no payload, a null
 * body. String-URI overloads parse the text into a Uri and pass it on, and the Uri overloads hand
 * their arguments to the backend unchanged. The static side shares two settable properties,
 * SafeBackend and GlobalBackend; GlobalBackend is read on each call and is built from SafeBackend
 * during type initialization. Async variants return the backend's Task and usually accept a
 * cancellation token, while Sync variants block, return the result directly and take no token.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Brisalia.Commons.Client.Http
{
    /// <summary>
    /// Static helpers for sending JSON and multipart HTTP messages through a configurable backend.
    /// </summary>
    public static class Http
    {
        /// <summary>
        /// The shared <see cref="HttpClient"/> of the safe backend.
        /// </summary>
        [Obsolete]
        public static HttpClient GlobalHttpClient
        {
            // The getter passes an identity callback, so SafeHttpClientExecuteSync is asked only
            // to hand over its HttpClient, which is then returned typed as HttpClient; nothing
            // else is done with the client here. Each read is a fresh call into whatever
            // SafeBackend holds at that moment, so replacing SafeBackend changes which client
            // later reads return. None of the send methods in this class read this property; they
            // all go through GlobalBackend instead.
            get { return SafeBackend.SafeHttpClientExecuteSync<HttpClient>(client => client); }
        }

        /// <summary>
        /// The backend that guards access to the shared <see cref="HttpClient"/>.
        /// </summary>
        public static IHttpSafeBackend SafeBackend { get; set; } = new DefaultHttpSafeBackend();

        /// <summary>
        /// The backend used by all static send methods.
        /// </summary>
        public static IHttpBackend GlobalBackend { get; set; } = new DefaultHttpClientBackend(SafeBackend);

        /// <summary>
        /// Runs once, before the first use of any static member of Http. By the language rules, the
        /// two property initializers above run first and in textual order. SafeBackend therefore
        /// already holds its DefaultHttpSafeBackend when GlobalBackend's DefaultHttpClientBackend
        /// is constructed from it, and both backends exist before the protocol line below runs.
        /// Assigning SafeBackend later does not pass the new instance into the GlobalBackend built
        /// here; to get a global backend based on a different safe backend, GlobalBackend must be
        /// assigned as well.
        /// </summary>
        static Http()
        {
            // Assigns rather than ORs the ServicePointManager flags. Whatever protocols were
            // configured before this type is first touched are replaced by exactly TLS 1.1 and TLS
            // 1.2. The setting is static on ServicePointManager, so it is shared with any other
            // code in the process that reads it. Code that sets SecurityProtocol before Http is
            // first used is overwritten at that point, while a later assignment elsewhere replaces
            // this one.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
        }

        /// <summary>
        /// Core async JSON entry point of the static class. Every Uri-based async JSON helper
        /// below, and every string-based one after its URI is parsed, ends here. data,
        /// responseMessageHandler and headers are passed through untouched, nulls included, so the
        /// backend alone decides what a null body, a missing handler or no extra headers mean.
        /// </summary>
        public static Task<T> SendJsonMessage<T>(HttpMethod method, Uri uri, object data = null,
            IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null,
            System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
        {
            // Returns the backend's Task as is, without awaiting it. Anything the backend throws
            // before it returns its Task therefore surfaces from this call itself, rather than
            // inside the Task.
            return GlobalBackend.SendJsonMessage<T>(method, uri, data, responseMessageHandler, headers, ct);
        }

        /// <summary>
        /// Blocking counterpart of SendJsonMessage&lt;T&gt;. It has no cancellation parameter, so a
        /// call ends only when the backend finishes or fails.
        /// </summary>
        public static T SendJsonMessageSync<T>(HttpMethod method, Uri uri, object data = null,
            IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            return GlobalBackend.SendJsonMessageSync<T>(method, uri, data, responseMessageHandler, headers);
        }

        /// <summary>
        /// Untyped async variant. The returned Task carries no result, so callers can observe only
        /// completion or failure and get no deserialized response back.
        /// </summary>
        public static Task SendJsonMessageVoid(HttpMethod method, Uri uri, object data = null,
            IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null,
            System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
        {
            return GlobalBackend.SendJsonMessageVoid(method, uri, data, responseMessageHandler, headers, ct);
        }

        /// <summary>
        /// Blocking untyped variant. Every PostSync, PutSync and DeleteSync helper of the static
        /// class ends here, either directly with a Uri or through the string overload below.
        /// </summary>
        public static void SendJsonMessageVoidSync(HttpMethod method, Uri uri, object data = null,
            IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            GlobalBackend.SendJsonMessageVoidSync(method, uri, data, responseMessageHandler, headers);
        }

        public static void SendJsonMessageVoidSync(HttpMethod method, string uri, object data = null,
            IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            // Hands off to the Uri overload above, so the string and Uri forms reach GlobalBackend
            // through a single call site.
            SendJsonMessageVoidSync(method, new Uri(uri), data, responseMessageHandler, headers);
        }

        /// <summary>
        /// Unlike its Uri sibling, this overload has no cancellation parameter and always passes
        /// default(CancellationToken). Requests started through it cannot be cancelled by the
        /// caller, and that includes the string forms of Post, Put and Delete.
        /// </summary>
        public static Task SendJsonMessageVoid(HttpMethod method, string uri, object data = null,
            IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            // This method is not async, so a malformed URI throws from the call itself instead of
            // producing a faulted Task. A caller that stores the Task and awaits it later sees the
            // exception at the call, not at the await.
            return SendJsonMessageVoid(method, new Uri(uri), data, responseMessageHandler, headers, default(System.Threading.CancellationToken));
        }

        /// <summary>
        /// String-URI async typed overload that keeps the cancellation parameter and forwards the
        /// token, unchanged, to the Uri version.
        /// </summary>
        public static Task<T> SendJsonMessage<T>(HttpMethod method, string uri, object data = null,
            IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null,
            System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
        {
            // The only extra work over the Uri overload is the parse. Cancellation, handler and
            // headers behave exactly as they do there.
            return SendJsonMessage<T>(method, new Uri(uri), data, responseMessageHandler, headers, ct);
        }

        /// <summary>
        /// Blocking typed string overload. URI parse failures and any exception the backend raises
        /// both come out of this call directly.
        /// </summary>
        public static T SendJsonMessageSync<T>(HttpMethod method, string uri, object data = null,
            IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            return SendJsonMessageSync<T>(method, new Uri(uri), data, responseMessageHandler, headers);
        }

        /// <summary>
        /// The verb helpers from here fix the HttpMethod. For GET, DELETE and OPTIONS they also
        /// pass null as the body. For example, GetForJson&lt;JObject&gt;(uri) becomes
        /// SendJsonMessage&lt;JObject&gt;(HttpMethod.Get, uri, null, null, null,
        /// default(CancellationToken)).
        /// </summary>
        public static Task<T> GetForJson<T>(Uri uri, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null,
            System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
        {
            // data is hard-wired to null; a GET carrying a payload is possible only by calling
            // SendJsonMessage<T> directly.
            return SendJsonMessage<T>(HttpMethod.Get, uri, null, responseMessageHandler, headers, ct);
        }

        /// <summary>
        /// POST and PUT are the async typed verbs that accept a caller payload. Because data
        /// defaults to null, PostForJson&lt;T&gt;(uri) with no payload forwards a null body, and
        /// the backend decides what that sends.
        /// </summary>
        public static Task<T> PostForJson<T>(Uri uri, object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null,
            System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
        {
            // The token is forwarded, so cancelling it reaches the backend for this request.
            return SendJsonMessage<T>(HttpMethod.Post, uri, data, responseMessageHandler, headers, ct);
        }

        /// <summary>
        /// Same shape as PostForJson, with HttpMethod.Put.
        /// </summary>
        public static Task<T> PutForJson<T>(Uri uri, object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null,
            System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
        {
            return SendJsonMessage<T>(HttpMethod.Put, uri, data, responseMessageHandler, headers, ct);
        }

        /// <summary>
        /// DELETE here has no data parameter. A DELETE with a body needs the SendJsonMessage family
        /// directly, or the group's Delete(Uri, object, ...) overload.
        /// </summary>
        public static Task<T> DeleteForJson<T>(Uri uri, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null,
            System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
        {
            return SendJsonMessage<T>(HttpMethod.Delete, uri, null, responseMessageHandler, headers, ct);
        }

        /// <summary>
        /// OPTIONS goes through the same typed JSON path as GET. The caller picks T for whatever
        /// the backend produces from the reply.
        /// </summary>
        public static Task<T> OptionsForJson<T>(Uri uri, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null,
            System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
        {
            // Null body, like GET and DELETE.
            return SendJsonMessage<T>(HttpMethod.Options, uri, null, responseMessageHandler, headers, ct);
        }

        /// <summary>
        /// The blocking verb helpers mirror the async ones one for one, with the same method and
        /// null-body choices, but have no token parameter.
        /// </summary>
        public static T GetForJsonSync<T>(Uri uri, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            return SendJsonMessageSync<T>(HttpMethod.Get, uri, null, responseMessageHandler, headers);
        }

        /// <summary>
        /// Blocking POST with an optional payload. A null data value reaches the backend unchanged.
        /// </summary>
        public static T PostForJsonSync<T>(Uri uri, object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            return SendJsonMessageSync<T>(HttpMethod.Post, uri, data, responseMessageHandler, headers);
        }

        public static T PutForJsonSync<T>(Uri uri, object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            return SendJsonMessageSync<T>(HttpMethod.Put, uri, data, responseMessageHandler, headers);
        }

        public static T DeleteForJsonSync<T>(Uri uri, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            // Blocking DELETE without a body. For a body, SendJsonMessageSync<T> has to be called
            // directly.
            return SendJsonMessageSync<T>(HttpMethod.Delete, uri, null, responseMessageHandler, headers);
        }

        public static T OptionsForJsonSync<T>(Uri uri, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            return SendJsonMessageSync<T>(HttpMethod.Options, uri, null, responseMessageHandler, headers);
        }

        /// <summary>
        /// The string-URI async verbs resolve to SendJsonMessage&lt;T&gt;(HttpMethod, string, ...),
        /// which parses the URI and then calls the Uri core method. Each one adds a parse step and
        /// nothing else.
        /// </summary>
        public static Task<T> GetForJson<T>(string uri, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null,
            System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
        {
            return SendJsonMessage<T>(HttpMethod.Get, uri, null, responseMessageHandler, headers, ct);
        }

        /// <summary>
        /// POST with a string URI. A relative URI fails in the parse before data is looked at.
        /// </summary>
        public static Task<T> PostForJson<T>(string uri, object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null,
            System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
        {
            return SendJsonMessage<T>(HttpMethod.Post, uri, data, responseMessageHandler, headers, ct);
        }

        public static Task<T> PutForJson<T>(string uri, object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null,
            System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
        {
            return SendJsonMessage<T>(HttpMethod.Put, uri, data, responseMessageHandler, headers, ct);
        }

        /// <summary>
        /// DELETE with a string URI and a null body; the token is still forwarded.
        /// </summary>
        public static Task<T> DeleteForJson<T>(string uri, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null,
            System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
        {
            return SendJsonMessage<T>(HttpMethod.Delete, uri, null, responseMessageHandler, headers, ct);
        }

        public static Task<T> OptionsForJson<T>(string uri, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null,
            System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
        {
            return SendJsonMessage<T>(HttpMethod.Options, uri, null, responseMessageHandler, headers, ct);
        }

        /// <summary>
        /// Blocking string-URI verbs. Each follows this chain: the helper calls the string
        /// SendJsonMessageSync&lt;T&gt;, which calls the Uri overload, which calls GlobalBackend.
        /// </summary>
        public static T GetForJsonSync<T>(string uri, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            return SendJsonMessageSync<T>(HttpMethod.Get, uri, null, responseMessageHandler, headers);
        }

        public static T PostForJsonSync<T>(string uri, object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            return SendJsonMessageSync<T>(HttpMethod.Post, uri, data, responseMessageHandler, headers);
        }

        public static T PutForJsonSync<T>(string uri, object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            return SendJsonMessageSync<T>(HttpMethod.Put, uri, data, responseMessageHandler, headers);
        }

        public static T DeleteForJsonSync<T>(string uri, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            return SendJsonMessageSync<T>(HttpMethod.Delete, uri, null, responseMessageHandler, headers);
        }

        public static T OptionsForJsonSync<T>(string uri, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            return SendJsonMessageSync<T>(HttpMethod.Options, uri, null, responseMessageHandler, headers);
        }

        /// <summary>
        /// Post, Put and Delete without the ForJson suffix use the untyped path. Their Task has no
        /// result, so the ForJson helpers are the ones to use when the response value is needed.
        /// </summary>
        public static Task Post(string uri, object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            // With five arguments and a string uri, this binds to the string SendJsonMessageVoid
            // overload that has no token. The request therefore always runs with
            // default(CancellationToken).
            return SendJsonMessageVoid(HttpMethod.Post, uri, data, responseMessageHandler, headers);
        }

        public static Task Put(string uri, object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            return SendJsonMessageVoid(HttpMethod.Put, uri, data, responseMessageHandler, headers);
        }

        /// <summary>
        /// Sends null as data through the same token-less string path as Post and Put.
        /// </summary>
        public static Task Delete(string uri, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            return SendJsonMessageVoid(HttpMethod.Delete, uri, null, responseMessageHandler, headers);
        }

        /// <summary>
        /// The Uri forms pass default(CancellationToken) explicitly to the token-taking overload.
        /// The effect is the same as the string forms: these helpers offer no way to cancel.
        /// </summary>
        public static Task Post(Uri uri, object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            // Any payload, including null, is forwarded unchanged.
            return SendJsonMessageVoid(HttpMethod.Post, uri, data, responseMessageHandler, headers, default(System.Threading.CancellationToken));
        }

        public static Task Put(Uri uri, object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            return SendJsonMessageVoid(HttpMethod.Put, uri, data, responseMessageHandler, headers, default(System.Threading.CancellationToken));
        }

        public static Task Delete(Uri uri, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            // DELETE with a Uri and a null body; the token is fixed to default.
            return SendJsonMessageVoid(HttpMethod.Delete, uri, null, responseMessageHandler, headers, default(System.Threading.CancellationToken));
        }

        /// <summary>
        /// PostSync, PutSync and DeleteSync each have a string form and a Uri form. The string
        /// forms go through the string SendJsonMessageVoidSync, which parses the URI and forwards
        /// to the Uri form.
        /// </summary>
        public static void PostSync(string uri, object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            SendJsonMessageVoidSync(HttpMethod.Post, uri, data, responseMessageHandler, headers);
        }

        /// <summary>
        /// Blocking PUT with a Uri. It goes straight to the Uri void overload, so no parsing step
        /// is involved.
        /// </summary>
        public static void PutSync(Uri uri, object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            SendJsonMessageVoidSync(HttpMethod.Put, uri, data, responseMessageHandler, headers);
        }

        /// <summary>
        /// Blocking DELETE with a null body and no token.
        /// </summary>
        public static void DeleteSync(Uri uri, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            SendJsonMessageVoidSync(HttpMethod.Delete, uri, null, responseMessageHandler, headers);
        }

        public static void PostSync(Uri uri, object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            SendJsonMessageVoidSync(HttpMethod.Post, uri, data, responseMessageHandler, headers);
        }

        public static void PutSync(string uri, object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            SendJsonMessageVoidSync(HttpMethod.Put, uri, data, responseMessageHandler, headers);
        }

        /// <summary>
        /// String DELETE. A relative or null uri throws from the parse, before the backend is
        /// reached.
        /// </summary>
        public static void DeleteSync(string uri, IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            SendJsonMessageVoidSync(HttpMethod.Delete, uri, null, responseMessageHandler, headers);
        }

        /// <summary>
        /// Wrapper of <see cref="SendMultipartMessageVoidSync(HttpMethod,Uri,IEnumerable{KeyValuePair{string,object}},IHttpResponseMessageHandler,IEnumerable{KeyValuePair{string,string}})"/> that takes the URI as a string.
        /// </summary>
        /// <param name="method">The HTTP method.</param>
        /// <param name="uri">The absolute URI.</param>
        /// <param name="multipartData">Key-value fields for the form data.</param>
        /// <param name="responseMessageHandler">The optional message handler.</param>
        /// <param name="headers">Additional headers for the HTTP request.</param>
        public static void SendMultipartMessageVoidSync(HttpMethod method, string uri, IEnumerable<KeyValuePair<string, object>> multipartData,IHttpResponseMessageHandler responseMessageHandler = null, IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            // Builds the Uri inline and calls GlobalBackend directly instead of going through the
            // Uri overload below. The outcome is the same today, but an edit made only to the Uri
            // overload will not apply to this path.
            GlobalBackend.SendMultipartMessageVoidSync(method, new Uri(uri), multipartData, responseMessageHandler, headers);
        }

        /// <summary>
        /// Wrapper of <see cref="SendMultipartMessageVoid(HttpMethod,Uri,IEnumerable{KeyValuePair{string,object}},IHttpResponseMessageHandler,IEnumerable{KeyValuePair{string,string}},System.Threading.CancellationToken)"/> that takes the URI as a string.
        /// </summary>
        /// <param name="method">The HTTP method.</param>
        /// <param name="uri">The absolute URI.</param>
        /// <param name="multipartData">Key-value fields for the form data.</param>
        /// <param name="responseMessageHandler">The optional message handler.</param>
        /// <param name="headers">Additional headers for the HTTP request.</param>
        /// <param name="ct">A cancellation token.</param>
        /// <returns>A <see cref="Task"/> which can be awaited.</returns>
        public static Task SendMultipartMessageVoid(HttpMethod method, string uri,
            IEnumerable<KeyValuePair<string, object>> multipartData,
            IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null,
            System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
        {
            // Same direct call to GlobalBackend as the other string multipart wrappers. A relative
            // or null uri throws here, before the backend receives multipartData.
            return GlobalBackend.SendMultipartMessageVoid(method, new Uri(uri), multipartData, responseMessageHandler, headers, ct);
        }

        /// <summary>
        /// Wrapper of <see cref="SendMultipartMessageSync{T}(HttpMethod,Uri,IEnumerable{KeyValuePair{string,object}},IHttpResponseMessageHandler,IEnumerable{KeyValuePair{string,string}})"/> that takes the URI as a string.
        /// </summary>
        /// <typeparam name="T">The deserialized output</typeparam>
        /// <param name="method">The HTTP method.</param>
        /// <param name="uri">The absolute URI.</param>
        /// <param name="multipartData">Key-value fields for the form data.</param>
        /// <param name="responseMessageHandler">The optional message handler.</param>
        /// <param name="headers">Additional headers for the HTTP request.</param>
        public static T SendMultipartMessageSync<T>(HttpMethod method, string uri,IEnumerable<KeyValuePair<string, object>> multipartData, IHttpResponseMessageHandler responseMessageHandler = null,IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            // Parses and forwards directly. The typed result comes back from the backend
            // unchanged.
            return GlobalBackend.SendMultipartMessageSync<T>(method, new Uri(uri), multipartData, responseMessageHandler, headers);
        }

        /// <summary>
        /// Wrapper of <see cref="SendMultipartMessage{T}(HttpMethod,Uri,IEnumerable{KeyValuePair{string,object}},IHttpResponseMessageHandler,IEnumerable{KeyValuePair{string,string}},System.Threading.CancellationToken)"/> that takes the URI as a string.
        /// </summary>
        /// <typeparam name="T">The deserialized output</typeparam>
        /// <param name="method">The HTTP method.</param>
        /// <param name="uri">The absolute URI.</param>
        /// <param name="multipartData">Key-value fields for the form data.</param>
        /// <param name="responseMessageHandler">The optional message handler.</param>
        /// <param name="headers">Additional headers for the HTTP request.</param>
        /// <param name="ct">A cancellation token.</param>
        /// <returns>A <see cref="Task"/> which can be awaited.</returns>
        public static Task<T> SendMultipartMessage<T>(HttpMethod method, string uri,
            IEnumerable<KeyValuePair<string, object>> multipartData,
            IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null,
            System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
        {
            // Async typed multipart with a string URI. The token is forwarded as given.
            return GlobalBackend.SendMultipartMessage<T>(method, new Uri(uri), multipartData, responseMessageHandler, headers, ct);
        }

        /// <summary>
        /// Uses serializer to create multipart body
        /// </summary>
        /// <param name="method">The HTTP method.</param>
        /// <param name="uri">The absolute URI.</param>
        /// <param name="multipartData">Key-value fields for the form data.</param>
        /// <param name="responseMessageHandler">The optional message handler.</param>
        /// <param name="headers">Additional headers for the HTTP request.</param>
        /// <typeparam name="T">The deserialized output</typeparam>
        public static T SendMultipartMessageSync<T>(HttpMethod method, Uri uri,
            IEnumerable<KeyValuePair<string, object>> multipartData,
            IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            // multipartData is a sequence of pairs rather than a dictionary, so its type allows
            // repeated keys and keeps the caller's order. If the sequence is built lazily, such as
            // a LINQ query, it is evaluated again each time the backend enumerates it.
            return GlobalBackend.SendMultipartMessageSync<T>(method, uri, multipartData, responseMessageHandler, headers);
        }

        /// <summary>
        ///     Uses serializer to create multipart body
        /// </summary>
        /// <param name="method">The HTTP method.</param>
        /// <param name="uri">The absolute URI.</param>
        /// <param name="multipartData">Key-value fields for the form data.</param>
        /// <param name="responseMessageHandler">The optional message handler.</param>
        /// <param name="headers">Additional headers for the HTTP request.</param>
        public static void SendMultipartMessageVoidSync(HttpMethod method, Uri uri,
            IEnumerable<KeyValuePair<string, object>> multipartData,
            IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null)
        {
            // Blocking untyped multipart send. It has no token, and the outcome is visible only as
            // a return or an exception.
            GlobalBackend.SendMultipartMessageVoidSync(method, uri, multipartData, responseMessageHandler, headers);
        }

        /// <summary>
        ///     Uses serializer to create multipart body
        /// </summary>
        /// <param name="method">The HTTP method.</param>
        /// <param name="uri">The absolute URI.</param>
        /// <param name="multipartData">Key-value fields for the form data.</param>
        /// <param name="responseMessageHandler">The optional message handler.</param>
        /// <param name="headers">Additional headers for the HTTP request.</param>
        /// <param name="ct">A cancellation token.</param>
        /// <returns>A <see cref="Task"/> which can be awaited.</returns>
        public static Task SendMultipartMessageVoid(HttpMethod method, Uri uri,
            IEnumerable<KeyValuePair<string, object>> multipartData,
            IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null,
            System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
        {
            // Untyped async multipart. The Task reports only completion or failure.
            return GlobalBackend.SendMultipartMessageVoid(method, uri, multipartData, responseMessageHandler, headers, ct);
        }

        /// <summary>
        ///     Uses serializer to create multipart body
        /// </summary>
        /// <typeparam name="T">The deserialized output</typeparam>
        /// <param name="method">The HTTP method.</param>
        /// <param name="uri">The absolute URI.</param>
        /// <param name="multipartData">Key-value fields for the form data.</param>
        /// <param name="responseMessageHandler">The optional message handler.</param>
        /// <param name="headers">Additional headers for the HTTP request.</param>
        /// <param name="ct">A cancellation token.</param>
        /// <returns>A <see cref="Task"/> which can be awaited.</returns>
        public static Task<T> SendMultipartMessage<T>(HttpMethod method, Uri uri,
            IEnumerable<KeyValuePair<string, object>> multipartData,
            IHttpResponseMessageHandler responseMessageHandler = null,
            IEnumerable<KeyValuePair<string, string>> headers = null,
            System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
        {
            // Typed async multipart. How the reply becomes T is decided by the backend, just as on
            // the JSON path.
            return GlobalBackend.SendMultipartMessage<T>(method, uri, multipartData, responseMessageHandler, headers, ct);
        }

        /// <summary>
        /// Creates a group of send methods bound to the given backend.
        /// </summary>
        /// <param name="backend">The backend used by the group.</param>
        public static HttpClientConnectionGroup CreateConnectionGroup(IHttpBackend backend)
        {
            // Returns a new group on each call. Groups share nothing with one another except a
            // backend instance passed to more than one of them, and no group reads GlobalBackend
            // or SafeBackend. A null backend throws ArgumentNullException from the constructor.
            return new HttpClientConnectionGroup(backend);
        }

        /// <summary>
        /// Send methods that go through a dedicated backend instead of <see cref="GlobalBackend"/>.
        /// </summary>
        public class HttpClientConnectionGroup
        {
            /// <summary>
            /// Set only in the constructor and readonly, so a group keeps using the same backend
            /// even after GlobalBackend is replaced.
            /// </summary>
            private readonly IHttpBackend _backend;

            /// <summary>
            /// Binds the group to one backend for its whole lifetime. Creating it through
            /// Http.CreateConnectionGroup or directly has the same result.
            /// </summary>
            public HttpClientConnectionGroup(IHttpBackend backend)
            {
                // Rejects null here so the send methods can call _backend without checking it. The
                // parameter name is a string literal, so renaming the parameter leaves the name in
                // the exception unchanged.
                if (backend == null) throw new ArgumentNullException("backend");
                _backend = backend;
            }

            /// <summary>
            /// Group core async JSON call. It has the same contract as the static
            /// SendJsonMessage&lt;T&gt;, but always uses _backend.
            /// </summary>
            public Task<T> SendJsonMessage<T>(HttpMethod method, Uri uri, object data = null,
                IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null,
                System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
            {
                // Like the static version, it returns the backend's Task without awaiting it.
                return _backend.SendJsonMessage<T>(method, uri, data, responseMessageHandler, headers, ct);
            }

            /// <summary>
            /// Blocking typed group call; it has no token.
            /// </summary>
            public T SendJsonMessageSync<T>(HttpMethod method, Uri uri, object data = null,
                IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null)
            {
                return _backend.SendJsonMessageSync<T>(method, uri, data, responseMessageHandler, headers);
            }

            /// <summary>
            /// Untyped async group call. The token reaches _backend unchanged.
            /// </summary>
            public Task SendJsonMessageVoid(HttpMethod method, Uri uri, object data = null,
                IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null,
                System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
            {
                return _backend.SendJsonMessageVoid(method, uri, data, responseMessageHandler, headers, ct);
            }

            public void SendJsonMessageVoidSync(HttpMethod method, Uri uri, object data = null,
                IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null)
            {
                _backend.SendJsonMessageVoidSync(method, uri, data, responseMessageHandler, headers);
            }

            /// <summary>
            /// Group string overloads parse with new Uri(string) just as the static ones do, with
            /// the same UriFormatException and ArgumentNullException cases.
            /// </summary>
            public void SendJsonMessageVoidSync(HttpMethod method, string uri, object data = null,
                IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null)
            {
                SendJsonMessageVoidSync(method, new Uri(uri), data, responseMessageHandler, headers);
            }

            /// <summary>
            /// Like its static twin, this overload has no token parameter.
            /// </summary>
            public Task SendJsonMessageVoid(HttpMethod method, string uri, object data = null,
                IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null)
            {
                // Always default(CancellationToken), so the group's string Post, Put and Delete
                // cannot be cancelled either.
                return SendJsonMessageVoid(method, new Uri(uri), data, responseMessageHandler, headers, default(System.Threading.CancellationToken));
            }

            /// <summary>
            /// Typed async string overload that keeps and forwards the token.
            /// </summary>
            public Task<T> SendJsonMessage<T>(HttpMethod method, string uri, object data = null,
                IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null,
                System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
            {
                return SendJsonMessage<T>(method, new Uri(uri), data, responseMessageHandler, headers, ct);
            }

            public T SendJsonMessageSync<T>(HttpMethod method, string uri, object data = null,
                IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null)
            {
                return SendJsonMessageSync<T>(method, new Uri(uri), data, responseMessageHandler, headers);
            }

            /// <summary>
            /// The group's verb helpers repeat the static ones, with identical method and null-body
            /// choices, but against _backend.
            /// </summary>
            public Task<T> GetForJson<T>(Uri uri, IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null,
                System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
            {
                return SendJsonMessage<T>(HttpMethod.Get, uri, null, responseMessageHandler, headers, ct);
            }

            /// <summary>
            /// POST with an optional payload; a null data value is forwarded unchanged.
            /// </summary>
            public Task<T> PostForJson<T>(Uri uri, object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null,
                System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
            {
                return SendJsonMessage<T>(HttpMethod.Post, uri, data, responseMessageHandler, headers, ct);
            }

            public Task<T> PutForJson<T>(Uri uri, object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null,
                System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
            {
                return SendJsonMessage<T>(HttpMethod.Put, uri, data, responseMessageHandler, headers, ct);
            }

            public Task<T> DeleteForJson<T>(Uri uri, IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null,
                System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
            {
                return SendJsonMessage<T>(HttpMethod.Delete, uri, null, responseMessageHandler, headers, ct);
            }

            public Task<T> OptionsForJson<T>(Uri uri, IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null,
                System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
            {
                return SendJsonMessage<T>(HttpMethod.Options, uri, null, responseMessageHandler, headers, ct);
            }

            /// <summary>
            /// Blocking group verbs with no token, matching the static Sync helpers.
            /// </summary>
            public T GetForJsonSync<T>(Uri uri, IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null)
            {
                return SendJsonMessageSync<T>(HttpMethod.Get, uri, null, responseMessageHandler, headers);
            }

            public T PostForJsonSync<T>(Uri uri, object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null)
            {
                return SendJsonMessageSync<T>(HttpMethod.Post, uri, data, responseMessageHandler, headers);
            }

            public T PutForJsonSync<T>(Uri uri, object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null)
            {
                return SendJsonMessageSync<T>(HttpMethod.Put, uri, data, responseMessageHandler, headers);
            }

            public T DeleteForJsonSync<T>(Uri uri, IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null)
            {
                return SendJsonMessageSync<T>(HttpMethod.Delete, uri, null, responseMessageHandler, headers);
            }

            public T OptionsForJsonSync<T>(Uri uri, IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null)
            {
                return SendJsonMessageSync<T>(HttpMethod.Options, uri, null, responseMessageHandler, headers);
            }

            /// <summary>
            /// String-URI group verbs. Each parses the URI once through the group's string
            /// SendJsonMessage&lt;T&gt; before reaching _backend.
            /// </summary>
            public Task<T> GetForJson<T>(string uri, IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null,
                System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
            {
                return SendJsonMessage<T>(HttpMethod.Get, uri, null, responseMessageHandler, headers, ct);
            }

            public Task<T> PostForJson<T>(string uri, object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null,
                System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
            {
                return SendJsonMessage<T>(HttpMethod.Post, uri, data, responseMessageHandler, headers, ct);
            }

            public Task<T> PutForJson<T>(string uri, object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null,
                System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
            {
                return SendJsonMessage<T>(HttpMethod.Put, uri, data, responseMessageHandler, headers, ct);
            }

            public Task<T> DeleteForJson<T>(string uri, IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null,
                System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
            {
                return SendJsonMessage<T>(HttpMethod.Delete, uri, null, responseMessageHandler, headers, ct);
            }

            public Task<T> OptionsForJson<T>(string uri, IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null,
                System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
            {
                return SendJsonMessage<T>(HttpMethod.Options, uri, null, responseMessageHandler, headers, ct);
            }

            /// <summary>
            /// Blocking string-URI group verbs. Each follows this chain: the helper calls the
            /// group's string SendJsonMessageSync&lt;T&gt;, which calls the Uri overload, which
            /// calls _backend.
            /// </summary>
            public T GetForJsonSync<T>(string uri, IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null)
            {
                return SendJsonMessageSync<T>(HttpMethod.Get, uri, null, responseMessageHandler, headers);
            }

            public T PostForJsonSync<T>(string uri, object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null)
            {
                return SendJsonMessageSync<T>(HttpMethod.Post, uri, data, responseMessageHandler, headers);
            }

            public T PutForJsonSync<T>(string uri, object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null)
            {
                return SendJsonMessageSync<T>(HttpMethod.Put, uri, data, responseMessageHandler, headers);
            }

            public T DeleteForJsonSync<T>(string uri, IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null)
            {
                return SendJsonMessageSync<T>(HttpMethod.Delete, uri, null, responseMessageHandler, headers);
            }

            public T OptionsForJsonSync<T>(string uri, IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null)
            {
                return SendJsonMessageSync<T>(HttpMethod.Options, uri, null, responseMessageHandler, headers);
            }

            /// <summary>
            /// The group's untyped Post, Put and Delete. The string forms bind to the token-less
            /// string SendJsonMessageVoid.
            /// </summary>
            public Task Post(string uri, object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null)
            {
                return SendJsonMessageVoid(HttpMethod.Post, uri, data, responseMessageHandler, headers);
            }

            public Task Put(string uri, object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null)
            {
                return SendJsonMessageVoid(HttpMethod.Put, uri, data, responseMessageHandler, headers);
            }

            public Task Delete(string uri, IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null)
            {
                return SendJsonMessageVoid(HttpMethod.Delete, uri, null, responseMessageHandler, headers);
            }

            /// <summary>
            /// The Uri forms pass default(CancellationToken) explicitly, so they cannot be
            /// cancelled either.
            /// </summary>
            public Task Post(Uri uri, object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null)
            {
                return SendJsonMessageVoid(HttpMethod.Post, uri, data, responseMessageHandler, headers, default(System.Threading.CancellationToken));
            }

            public Task Put(Uri uri, object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null)
            {
                return SendJsonMessageVoid(HttpMethod.Put, uri, data, responseMessageHandler, headers, default(System.Threading.CancellationToken));
            }

            /// <summary>
            /// Body-less DELETE. Delete(uri) and Delete(uri, handler) both bind here: a handler
            /// converts to IHttpResponseMessageHandler more specifically than to object, and the
            /// overload below needs a data argument.
            /// </summary>
            public Task Delete(Uri uri, IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null)
            {
                return SendJsonMessageVoid(HttpMethod.Delete, uri, null, responseMessageHandler, headers, default(System.Threading.CancellationToken));
            }

            /// <summary>
            /// DELETE with a body, found only on the group. Delete(uri, null) resolves to the
            /// handler overload above, not to this one, so an explicit null body needs a named
            /// argument, as in Delete(uri, data: null).
            /// </summary>
            public Task Delete(Uri uri, object data, IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null)
            {
                // Unlike the static Delete helpers, this forwards the caller's data instead of
                // null.
                return SendJsonMessageVoid(HttpMethod.Delete, uri, data, responseMessageHandler, headers, default(System.Threading.CancellationToken));
            }

            /// <summary>
            /// The group's blocking verbs. Each of PostSync, PutSync and DeleteSync has a string
            /// form and a Uri form, all ending in the Uri SendJsonMessageVoidSync.
            /// </summary>
            public void PostSync(string uri, object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null)
            {
                SendJsonMessageVoidSync(HttpMethod.Post, uri, data, responseMessageHandler, headers);
            }

            /// <summary>
            /// Blocking group PUT with a Uri; it reaches _backend with no parse step.
            /// </summary>
            public void PutSync(Uri uri, object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null)
            {
                SendJsonMessageVoidSync(HttpMethod.Put, uri, data, responseMessageHandler, headers);
            }

            /// <summary>
            /// Blocking group DELETE with a null body; there is no Sync overload that takes data.
            /// </summary>
            public void DeleteSync(Uri uri, IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null)
            {
                SendJsonMessageVoidSync(HttpMethod.Delete, uri, null, responseMessageHandler, headers);
            }

            public void PostSync(Uri uri, object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null)
            {
                SendJsonMessageVoidSync(HttpMethod.Post, uri, data, responseMessageHandler, headers);
            }

            public void PutSync(string uri, object data = null, IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null)
            {
                SendJsonMessageVoidSync(HttpMethod.Put, uri, data, responseMessageHandler, headers);
            }

            public void DeleteSync(string uri, IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null)
            {
                SendJsonMessageVoidSync(HttpMethod.Delete, uri, null, responseMessageHandler, headers);
            }

            /// <summary>
            /// Group multipart sends. Like the static ones, they pass the field sequence through
            /// unchanged.
            /// </summary>
            public T SendMultipartMessageSync<T>(HttpMethod method, Uri uri,
                IEnumerable<KeyValuePair<string, object>> multipartData,
                IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null)
            {
                return _backend.SendMultipartMessageSync<T>(method, uri, multipartData, responseMessageHandler, headers);
            }

            public void SendMultipartMessageVoidSync(HttpMethod method, Uri uri,
                IEnumerable<KeyValuePair<string, object>> multipartData,
                IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null)
            {
                _backend.SendMultipartMessageVoidSync(method, uri, multipartData, responseMessageHandler, headers);
            }

            /// <summary>
            /// Untyped async multipart; the token is forwarded to _backend.
            /// </summary>
            public Task SendMultipartMessageVoid(HttpMethod method, Uri uri,
                IEnumerable<KeyValuePair<string, object>> multipartData,
                IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null,
                System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
            {
                return _backend.SendMultipartMessageVoid(method, uri, multipartData, responseMessageHandler, headers, ct);
            }

            public Task<T> SendMultipartMessage<T>(HttpMethod method, Uri uri,
                IEnumerable<KeyValuePair<string, object>> multipartData,
                IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null,
                System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
            {
                return _backend.SendMultipartMessage<T>(method, uri, multipartData, responseMessageHandler, headers, ct);
            }

            /// <summary>
            /// The group's string multipart overloads call _backend directly with an inline new
            /// Uri, not through the Uri overloads above, so a change to one path does not carry
            /// over to the other.
            /// </summary>
            public T SendMultipartMessageSync<T>(HttpMethod method, string uri,
                IEnumerable<KeyValuePair<string, object>> multipartData,
                IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null)
            {
                // A relative or null uri throws here, before _backend sees the fields.
                return _backend.SendMultipartMessageSync<T>(method, new Uri(uri), multipartData, responseMessageHandler, headers);
            }

            public void SendMultipartMessageVoidSync(HttpMethod method, string uri,
                IEnumerable<KeyValuePair<string, object>> multipartData,
                IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null)
            {
                _backend.SendMultipartMessageVoidSync(method, new Uri(uri), multipartData, responseMessageHandler, headers);
            }

            /// <summary>
            /// Parses and forwards; the token is passed unchanged.
            /// </summary>
            public Task SendMultipartMessageVoid(HttpMethod method, string uri,
                IEnumerable<KeyValuePair<string, object>> multipartData,
                IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null,
                System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
            {
                return _backend.SendMultipartMessageVoid(method, new Uri(uri), multipartData, responseMessageHandler, headers, ct);
            }

            /// <summary>
            /// Typed async string multipart. The parse failure is thrown from the call, not stored
            /// in the Task.
            /// </summary>
            public Task<T> SendMultipartMessage<T>(HttpMethod method, string uri,
                IEnumerable<KeyValuePair<string, object>> multipartData,
                IHttpResponseMessageHandler responseMessageHandler = null,
                IEnumerable<KeyValuePair<string, string>> headers = null,
                System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
            {
                return _backend.SendMultipartMessage<T>(method, new Uri(uri), multipartData, responseMessageHandler, headers, ct);
            }

            /// <summary>
            /// Raw send path, found only on the group. The caller builds the whole
            /// HttpRequestMessage, including method, URI, headers and content, and the group passes
            /// it to the backend with no JSON or multipart handling.
            /// </summary>
            public Task<HttpResponseMessage> SendHttpMessage(HttpRequestMessage message,
                System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
            {
                // Returns the backend's Task unchanged. HttpResponseMessage implements
                // IDisposable, and nothing in this method disposes the response or the request.
                return _backend.SendHttpMessage(message, ct);
            }

            /// <summary>
            /// Blocking raw send with no token. The response is handed to the caller exactly as the
            /// backend returns it.
            /// </summary>
            public HttpResponseMessage SendHttpMessageSync(HttpRequestMessage message)
            {
                // No extra handling here, so any exception from the backend propagates straight
                // out of this call.
                return _backend.SendHttpMessageSync(message);
            }
        }
    }
}
