/*
 * Tests the security layer through both the Web API message-handler pipeline and the MVC filter
 * pipeline, using small in-test implementations. These are a token filled from an X-User header or
 * cookie, a principal factory that maps two users to roles, acceptors for methods and origins, a
 * status-code response factory and fixed headers. Web API tests build an in-memory HttpServer
 * whose handlers run in the order passed and end at PrincipalNameHandler, so the response body
 * shows which principal authentication set. MVC tests fake a System.Web request through
 * TestWorkerRequest, set HttpContext.Current and clear it after each test. The remaining tests
 * check password strength, URL filters and patterns, API keys and composite roles directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.Mvc;
using System.Web.Mvc.Filters;
using Brisalia.Commons.Security;
using Brisalia.Commons.Security.Mvc;
using Brisalia.Commons.Security.WebApi;
using Brisalia.Commons.Web;
using Brisalia.Commons.Web.Universal;
using NUnit.Framework;

namespace Brisalia.Tests.Web
{
    /// <summary>
    /// Token whose User property Extractor fills from the X-User header or cookie, through the name
    /// mapping in TokenMapping.
    /// </summary>
    public class UserToken : IAuthenticationToken
    {
        public string User { get; set; }
    }

    /// <summary>The web application's part: who a token is, and with which roles.</summary>
    public class UserPrincipalFactory : IPrincipalFactory, IAsyncPrincipalFactory
    {
        private readonly BasicRoleConfigProvider _roles = new BasicRoleConfigProvider();
        /// <summary>
        /// Each known user has exactly one role name; any other name, or none, is refused in
        /// CreatePrincipal.
        /// </summary>
        private readonly Dictionary<string, string> _userRoles = new Dictionary<string, string> { { "ann", "reader" }, { "bob", "admin" } };

        public UserPrincipalFactory()
        {
            // reader denies by default, so only GET under /api/ passes; the same "docs" value is
            // given to DefaultAppIdProvider in the authorization tests.
            _roles.Configure().CreateDenyByDefaultRole("reader", "docs").AllowIf("GET", "/api/*");
            // admin allows by default except DELETE under /api/locked/, which is why bob's DELETE
            // of /api/locked/1 is expected to be refused.
            _roles.Configure().CreateAllowByDefaultRole("admin", "docs").DenyIf("DELETE", "/api/locked/*");
        }

        /// <summary>
        /// Throws for a null or unknown user; the Web API test expects such a request to reach the
        /// end handler anonymously, with an empty name, rather than fail.
        /// </summary>
        public Principal CreatePrincipal(IRequestContext wrappedRequest, IAuthenticationToken token)
        {
            // The cast assumes the extractor produced a UserToken, as Extractor does; any other
            // token type throws InvalidCastException here.
            var user = ((UserToken)token).User;
            if (user == null || !_userRoles.ContainsKey(user))
            {
                throw new AuthenticationException("unknown user");
            }

            // The identity's name is the user and its type is "token"; the roles are looked up by
            // the user's role name, so bob gets the admin role objects.
            return new Principal(new Identity(user, "token"), _roles.GetRolesByName(_userRoles[user]).ToList());
        }

        public Task<Principal> CreatePrincipalAsync(IRequestContext wrappedRequest, IAuthenticationToken token)
        {
            // CreatePrincipal runs before Task.FromResult, so an unknown user throws synchronously
            // instead of returning a faulted task.
            return Task.FromResult(CreatePrincipal(wrappedRequest, token));
        }
    }

    /// <summary>
    /// SecuredServer uses one instance as request acceptor and another as origin acceptor: PATCH is
    /// refused whatever the role, and a request with a non-null origin other than the single
    /// accepted value is refused, as the foreign-Referer case expects.
    /// </summary>
    public class UserRequestAcceptor : IRequestAcceptor, IOriginAcceptor
    {
        public bool IsRequestAccepted(Principal principal, AuthorizationRequest request) => request.HttpMethod != "PATCH";
        public bool IsOriginAccepted(Principal principal, string origin) => origin == null || origin == "good.example";
    }

    /// <summary>
    /// Only the MVC filter uses this; the test reads the 401 or 403 back from the filter context's
    /// Result.
    /// </summary>
    public class StatusResponseFactory : IAuthorizationResponseFactory
    {
        public ActionResult CreateUnauthorizedResponse(HttpContextBase context, AuthorizationRequest authorizationRequest) => new HttpStatusCodeResult(401);
        public ActionResult CreateForbiddenResponse(HttpContextBase context, AuthorizationRequest authorizationRequest, string message) => new HttpStatusCodeResult(403, message);
    }

    public class FixedSecurityHeaders : ISecurityHeadersProvider
    {
        /// <summary>
        /// The test checks X-Frame-Options from the Web API handler and X-Content-Type-Options from
        /// the MVC filter, so both headers are covered.
        /// </summary>
        public KeyValuePair<string, string>[] GetSecurityHeaders(IRequestContext requestContext) =>
            new[] { new KeyValuePair<string, string>("X-Frame-Options", "DENY"), new KeyValuePair<string, string>("X-Content-Type-Options", "nosniff") };
    }

    /// <summary>Answers with the name of the principal that the handlers before it set.</summary>
    public class PrincipalNameHandler : HttpMessageHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // A missing principal gives an empty body, which is how the tests see that a request
            // stayed anonymous.
            return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(request.GetUserPrincipal()?.Identity.Name ?? "") });
        }
    }

    /// <summary>A request as an ASP.NET host hands it to System.Web, without the host.</summary>
    public class TestWorkerRequest : HttpWorkerRequest
    {
        private readonly Uri _url;
        private readonly Dictionary<string, string> _headers;

        static TestWorkerRequest()
        {
            // what a host sets for the application domain: its virtual and physical paths (System.Web's configuration reads them)
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            AppDomain.CurrentDomain.SetData(".appId", "test");
        }

        public TestWorkerRequest(Uri url, Dictionary<string, string> headers)
        {
            _url = url;
            _headers = headers;
        }

        public override string GetUriPath() => _url.AbsolutePath;
        /// <summary>
        /// No real file backs the request, so the file path is the same as the URL path.
        /// </summary>
        public override string GetFilePath() => _url.AbsolutePath;
        public override string GetAppPath() => "/";
        public override string GetAppPathTranslated() => AppDomain.CurrentDomain.BaseDirectory;
        public override string MapPath(string virtualPath) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, virtualPath.TrimStart('/'));
        /// <summary>
        /// HttpWorkerRequest returns the query without its leading '?'.
        /// </summary>
        public override string GetQueryString() => _url.Query.TrimStart('?');
        public override string GetRawUrl() => _url.PathAndQuery;
        /// <summary>
        /// Every fake request is a GET; the MVC tests vary only the URL and the headers.
        /// </summary>
        public override string GetHttpVerbName() => "GET";
        public override string GetHttpVersion() => "HTTP/1.1";
        public override string GetRemoteAddress() => "10.0.0.7";
        public override int GetRemotePort() => 50000;
        public override string GetLocalAddress() => "127.0.0.1";
        public override int GetLocalPort() => _url.Port;
        public override string GetServerName() => _url.Host;
        /// <summary>
        /// Known headers such as Cookie are requested by index; the index is turned back into its
        /// name for the dictionary lookup, and null means the header is absent.
        /// </summary>
        public override string GetKnownRequestHeader(int index) => _headers.TryGetValue(GetKnownRequestHeaderName(index), out var value) ? value : null;
        /// <summary>
        /// Headers with no known index, such as X-User, are handed over here as name/value pairs.
        /// </summary>
        public override string[][] GetUnknownRequestHeaders() =>
            _headers.Where(h => GetKnownRequestHeaderIndex(h.Key) < 0).Select(h => new[] { h.Key, h.Value }).ToArray();
        public override string GetServerVariable(string name) => name == "REMOTE_ADDR" ? GetRemoteAddress() : null;
        /// <summary>
        /// Response output is discarded; the tests read headers from the HttpResponse object
        /// instead.
        /// </summary>
        public override void SendStatus(int statusCode, string statusDescription) { }
        public override void SendKnownResponseHeader(int index, string value) { }
        public override void SendUnknownResponseHeader(string name, string value) { }
        public override void SendResponseFromMemory(byte[] data, int length) { }
        public override void SendResponseFromFile(string filename, long offset, long length) { }
        public override void SendResponseFromFile(IntPtr handle, long offset, long length) { }
        public override void FlushResponse(bool finalFlush) { }
        public override void EndOfRequest() { }
    }

    [TestFixture]
    public class WebSecurityTests
    {
        /// <summary>
        /// Maps the X-User header or cookie name to the UserToken.User property.
        /// </summary>
        private static readonly Dictionary<string, string> TokenMapping = new Dictionary<string, string> { { "X-User", "User" } };

        internal static IAuthenticationTokenExtractor Extractor() => new GenericTokenExtractor<UserToken>(TokenMapping);

        /// <summary>
        /// Callers pass handlers in the order extract, authenticate, authorize, because each
        /// handler uses what the one before it left on the request.
        /// </summary>
        internal static HttpClient Server(params DelegatingHandler[] handlers)
        {
            var config = new HttpConfiguration();
            foreach (var handler in handlers)
            {
                config.MessageHandlers.Add(handler);
            }

            // HttpClient over HttpServer sends requests in memory, with no network; the base
            // address lets the tests use relative paths.
            return new HttpClient(new HttpServer(config, new PrincipalNameHandler())) { BaseAddress = new Uri("http://localhost/") };
        }

        /// <summary>
        /// The user name can be sent as the X-User header or as an X-User cookie; referrer sets the
        /// Referer header that the origin check sees.
        /// </summary>
        internal static HttpRequestMessage Request(HttpMethod method, string path, string header = null, string cookie = null, string referrer = null)
        {
            var request = new HttpRequestMessage(method, path);
            if (header != null) request.Headers.Add("X-User", header);
            if (cookie != null) request.Headers.Add("Cookie", "X-User=" + cookie);
            if (referrer != null) request.Headers.Referrer = new Uri(referrer);
            return request;
        }

        [Test]
        public async Task WebApiRequestIsAuthenticatedFromHeaderOrCookie()
        {
            var factory = new UserPrincipalFactory();
            // The synchronous and asynchronous authentication handlers share one factory, so both
            // see the same users.
            var syncServer = Server(new TokenExtractorMessageHandler(Extractor()), new AuthenticationMessageHandler(factory));
            var asyncServer = Server(new TokenExtractorMessageHandler(Extractor()), new AsyncAuthenticationMessageHandler(factory));

            Assert.AreEqual("ann", await (await syncServer.SendAsync(Request(HttpMethod.Get, "/api/docs", header: "ann"))).Content.ReadAsStringAsync());
            Assert.AreEqual("bob", await (await asyncServer.SendAsync(Request(HttpMethod.Get, "/api/docs", cookie: "bob"))).Content.ReadAsStringAsync());
            // An unknown user is expected to yield an empty name rather than an error status.
            Assert.AreEqual("", await (await syncServer.SendAsync(Request(HttpMethod.Get, "/api/docs", header: "mallory"))).Content.ReadAsStringAsync());
        }

        internal static HttpClient SecuredServer()
        {
            // Only GET under /public/ is public; a POST to the same path is expected to be refused
            // with 'access denied'.
            var rules = new RuleRequestAuthorizator { PublicUrls = new List<string> { "[GET] /public/*" } };
#pragma warning disable 618
            // Warning 618 is the C# warning for using a member marked Obsolete. The origin check
            // wraps the request check, and each refusal gives its own reason: 'insufficient
            // privileges' for role rules, 'API access denied' for the acceptor and 'invalid API
            // client' for the origin.
            var authorizator = new OriginAuthorizator(new RequestAuthorizator(rules, new UserRequestAcceptor()), new UserRequestAcceptor());
#pragma warning restore 618
            return Server(new TokenExtractorMessageHandler(Extractor()), new AuthenticationMessageHandler(new UserPrincipalFactory()),
                new AuthorizationMessageHandler(authorizator, new DefaultAppIdProvider("docs")));
        }

        /// <summary>
        /// Each case gives the method, path, user, referrer, expected status and refusal reason.
        /// For example, ann as reader may GET /api/docs but not DELETE it, and bob as admin may
        /// DELETE except under /api/locked/.
        /// </summary>
        [TestCase("GET", "/api/docs", "ann", null, HttpStatusCode.OK, null)]
        [TestCase("GET", "/public/page", null, null, HttpStatusCode.OK, null)]
        [TestCase("POST", "/public/page", null, null, HttpStatusCode.Forbidden, "access denied")]
        [TestCase("DELETE", "/api/docs", "ann", null, HttpStatusCode.Forbidden, "insufficient privileges")]
        [TestCase("DELETE", "/api/docs", "bob", null, HttpStatusCode.OK, null)]
        [TestCase("DELETE", "/api/locked/1", "bob", null, HttpStatusCode.Forbidden, "insufficient privileges")]
        [TestCase("PATCH", "/api/docs", "bob", null, HttpStatusCode.Forbidden, "API access denied")]
        [TestCase("GET", "/api/docs", "bob", "http://evil.example/", HttpStatusCode.Forbidden, "invalid API client")]
        public async Task WebApiRequestIsAuthorizedByRoleRules(string method, string path, string user, string referrer, HttpStatusCode status, string reason)
        {
            // A new server for each case keeps the cases from sharing any state.
            var response = await SecuredServer().SendAsync(Request(new HttpMethod(method), path, header: user, referrer: referrer));
            var body = await response.Content.ReadAsStringAsync();

            // The body is passed as the failure message, so a wrong status shows the server's
            // explanation.
            Assert.AreEqual(status, response.StatusCode, body);
            if (reason != null)
            {
                // A forbidden body is expected to hold the quoted FORBIDDEN marker and the text
                // "due to '<reason>'".
                StringAssert.Contains("\"FORBIDDEN\"", body);
                StringAssert.Contains("due to '" + reason + "'", body);
            }
        }

        internal static HttpContextBase MvcContext(string url, string cookie = null, string header = null)
        {
            var headers = new Dictionary<string, string>();
            if (cookie != null) headers["Cookie"] = "X-User=" + cookie;
            if (header != null) headers["X-User"] = header;
            // The wrapper and HttpContext.Current refer to the same context; ClearHttpContext sets
            // Current back to null after each test.
            HttpContext.Current = new HttpContext(new TestWorkerRequest(new Uri(url), headers));
            return new HttpContextWrapper(HttpContext.Current);
        }

        [TearDown]
        public void ClearHttpContext()
        {
            HttpContext.Current = null;
        }

        [TestCase(false, "ann", "/api/docs", null)]
        [TestCase(true, "ann", "/api/other", null)]
        [TestCase(false, "ann", "/site/page", 403)]
        [TestCase(true, null, "/api/docs", 401)]
        public void MvcRequestIsAuthenticatedAndAuthorized(bool async, string user, string path, int? refusal)
        {
            var http = async ? MvcContext("http://localhost" + path, cookie: user) : MvcContext("http://localhost" + path, header: user);
            IAuthenticationFilter authentication = async
                ? new AsyncAuthenticationFilterAttribute { TokenExtractor = Extractor(), PrincipalFactory = new UserPrincipalFactory() }
                : (IAuthenticationFilter)new AuthenticationFilterAttribute { TokenExtractor = Extractor(), PrincipalFactory = new UserPrincipalFactory() };
            var authenticationContext = new AuthenticationContext { HttpContext = http };
            authentication.OnAuthentication(authenticationContext);
            http.User = authenticationContext.Principal; // what MVC's action invoker does with the principal

            var authorizationContext = new AuthorizationContext { HttpContext = http };
            new AuthorizationFilterAttribute
            {
                Authorizator = new RuleRequestAuthorizator(),
                AppIdProvider = new DefaultAppIdProvider("docs"),
                AuthorizationResponseFactory = new StatusResponseFactory()
            }.OnAuthorization(authorizationContext);

            // A missing user or identity name counts as empty on both sides.
            Assert.AreEqual(user ?? "", http.User.Identity.Name ?? "");
            // refusal is null when the filter left Result unset, that is, when the request was
            // allowed.
            Assert.AreEqual(refusal, (authorizationContext.Result as HttpStatusCodeResult)?.StatusCode);
        }

        [Test]
        public async Task SecurityHeadersAreAddedToEveryResponse()
        {
            // One lazily built provider is shared by the Web API handler and the MVC filter.
            var headers = new Lazy<ISecurityHeadersProvider>(() => new FixedSecurityHeaders());
            var response = await Server(new GlobalSecurityHeadersDelegatingHandler(headers)).GetAsync("/anything");
            Assert.AreEqual("DENY", response.Headers.GetValues("X-Frame-Options").Single());

            var http = MvcContext("http://localhost/page");
            // The MVC filter writes the headers onto the context's Response, where the next
            // assertion reads them back.
            new GlobalSecurityHeadersMvcFilterAttribute(headers).OnActionExecuted(new ActionExecutedContext { HttpContext = http });
            Assert.AreEqual("nosniff", http.Response.Headers["X-Content-Type-Options"]);
        }

        [Test]
        public void PasswordsUrlsAndApiKeysAreChecked()
        {
            var verifier = new StrongPasswordVerifier();
            // Each failing password lacks one trait of this passing one: a special character, an
            // upper-case letter, a digit, and finally enough length ("S3t!" has the other three).
            Assert.IsTrue(verifier.IsPasswordStrong("Secr3t!pass"));
            Assert.IsFalse(verifier.IsPasswordStrong("Secr3tpass"));
            Assert.IsFalse(verifier.IsPasswordStrong("secr3t!pass"));
            Assert.IsFalse(verifier.IsPasswordStrong("Secret!pass"));
            Assert.IsFalse(verifier.IsPasswordStrong("S3t!"));

            // FilteredUrls accepts both exact paths and patterns ending in '*'.
            var filter = new UrlFilter { FilteredUrls = new[] { "/health", "/metrics/*" } };
            Assert.IsTrue(filter.IsFilteredUrl("/metrics/cpu"));
            Assert.IsFalse(filter.IsFilteredUrl("/api/docs"));

            var key = Guid.NewGuid();
            var roles = new[] { new Role { Name = "service" } };
            // Only the listed key authenticates: it returns the same roles array instance it was
            // given, and any other key throws.
            var authenticator = new DefaultApiKeyAuthenticator(new[] { key }, roles);
            Assert.AreSame(roles, authenticator.AuthenticateApiKey(key));
            Assert.Throws<AuthenticationException>(() => authenticator.AuthenticateApiKey(Guid.NewGuid()));
        }

        [TestCase("*/api/*", "/x/api/y", true)]
        [TestCase("/api/*", "/x/api/y", false)]
        [TestCase("/api/*/edit", "/api/7/edit", true)]
        [TestCase("/api/*/edit", "/api/7/view", false)]
        [TestCase("*.js", "/lib/jquery.min.js", true)]
        [TestCase("*.js", "/lib/jquery.jsonp.js", true)]
        [TestCase("*/edit", "/docs/edit-history/edit", true)]
        [TestCase("*/edit", "/docs/edit-history", false)]
        [TestCase("/API/Docs", "/api/docs", true)]
        public void UrlPatternsMatch(string pattern, string url, bool match)
        {
            Assert.AreEqual(match, PatternMatcher.IsUrlMatch(pattern, url));
        }

        [Test]
        public void CompositeRoleAuthorizesThroughItsChildRoles()
        {
            var config = new BasicRoleConfigProvider();
            // reader allows GET under /api/, but the test expects GET under /api/private/ to be
            // refused, so the skip rule takes that path out of reach.
            config.Configure().CreateDenyByDefaultRole("reader").AllowIf("GET", "/api/*").SkipIf("*", "/api/private/*");
            // Several methods are given as a comma-separated list.
            config.Configure().CreateDenyByDefaultRole("writer").AllowIf("POST,PUT", "/api/*");
            // The composite names its children by role name; IsInRole then sees writer, and the
            // lower-case "put" request is expected to match PUT.
            config.Configure().CreateCompositeRole("editor", null, null, "reader", "writer");
            var editor = new Principal(new Identity("eve", "token"), config.GetRolesByName("editor").ToList());
            var authorizator = new RuleRequestAuthorizator();

            Assert.IsTrue(editor.IsInRole("writer"));
            Assert.IsTrue(authorizator.AuthorizePrincipal(editor, new AuthorizationRequest(null, "/api/docs", "put")));
            Assert.IsTrue(authorizator.AuthorizePrincipal(editor, new AuthorizationRequest(null, "/api/docs", "GET")));
            Assert.IsFalse(authorizator.AuthorizePrincipal(editor, new AuthorizationRequest(null, "/api/private/x", "GET")));
            Assert.IsFalse(authorizator.AuthorizePrincipal(editor, new AuthorizationRequest(null, "/api/docs", "DELETE")));
            // A composite that names an undefined role throws InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => config.Configure().CreateCompositeRole("broken", null, null, "missing"));
        }
    }
}
