/*
 * Tests the shared web infrastructure: global exception reporting, application startup with the
 * controller registry and property files, the log-reading controller, the common request-context
 * abstraction, and the query string parsers. The helper types at the top provide a controller that
 * throws a remote-style HttpResponseException, an application subclass that exposes protected
 * lifecycle members, and an activator that builds a log controller for a fixed folder and account.
 * SetUp swaps the process-wide logging adapter for a capturing one and creates a fresh temp
 * folder. TearDown restores the logging adapter, USERPROFILE, HttpContext.Current and the
 * controller registry so no test leaks state into another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Dispatcher;
using Common.Logging;
using Common.Logging.Simple;
using Newtonsoft.Json.Linq;
using Brisalia.Commons.Client;
using Brisalia.Commons.Client.Http;
using Brisalia.Commons.Diagnostics;
using Brisalia.Commons.Security;
using Brisalia.Commons.Web;
using Brisalia.Commons.Web.Rest;
using Brisalia.Commons.Web.Universal;
using NUnit.Framework;

namespace Brisalia.Tests.Web
{
    public class FailingController : ApiController
    {
        /// <summary>
        /// Throws a BadGateway response exception with a request attached and a JSON body whose
        /// Message includes the id. UnhandledExceptionsAreReported expects that message to appear
        /// in the logged error.
        /// </summary>
        public string Get(int id)
        {
            throw new Brisalia.Commons.Client.Http.HttpResponseException(new HttpResponseMessage(HttpStatusCode.BadGateway) { RequestMessage = new HttpRequestMessage(HttpMethod.Get, "http://remote/") }, JObject.Parse("{'Message': 'remote boom " + id + "'}"));
        }
    }

    public class TestWebApplication : WebApplication<NoOpLoggerFactoryAdapter>
    {
        /// <summary>
        /// Static so the test can read what OnAppStart loaded, because the base class drives
        /// startup.
        /// </summary>
        public static string Greeting;

        /// <summary>
        /// The name "testapp" matches the folder WriteBadDogChannel creates for env.properties.
        /// Construction checks controllers in the given assembly against SafeControllerRegistry and
        /// throws when one is not registered.
        /// </summary>
        public TestWebApplication() : base("testapp", true, typeof(TestWebApplication).Assembly)
        {
        }

        protected override void OnAppStart()
        {
            // Reads the value WriteBadDogChannel writes into testapp/env.properties.
            Greeting = AppProperties.GetProperty("greeting");
        }

        /// <summary>
        /// Exposes the protected lifecycle handlers and exception handler so tests can drive them
        /// without a hosting server.
        /// </summary>
        public void Start() => Application_Start();
        public void BeginRequest() => Application_BeginRequest(this, EventArgs.Empty);
        public IGlobalExceptionHandler ExceptionHandler => GlobalExceptionHandler;
    }

    public class FixedAccountProvider : IRequestAccountProvider
    {
        public Guid AccountId;
        /// <summary>
        /// Returns the same account for every request, so the log controller filters records by
        /// this account only.
        /// </summary>
        public Guid GetAccountId(HttpRequestMessage httpRequestMessage) => AccountId;
    }

    public class LogControllerActivator : IHttpControllerActivator
    {
        private readonly string _folder;
        private readonly Guid _accountId;

        public LogControllerActivator(string folder, Guid accountId)
        {
            _folder = folder;
            _accountId = accountId;
        }

        /// <summary>
        /// Ignores the requested controller type and always builds a LogController over _folder,
        /// exposing only the "app" log group.
        /// </summary>
        public IHttpController Create(HttpRequestMessage request, HttpControllerDescriptor controllerDescriptor, Type controllerType) =>
            new LogController(new SimpleLogLibraryUtils(_folder), new FixedAccountProvider { AccountId = _accountId }, new IncludedLogGroupsProvider(new[] { "app" }));
    }

    [TestFixture]
    public class WebApplicationTests
    {
        private CapturingLoggerFactoryAdapter _log;
        private ILoggerFactoryAdapter _previousAdapter;
        private string _folder;
        private string _userProfile;

        [SetUp]
        public void SetUp()
        {
            // The adapter and USERPROFILE are process-wide. Their previous values are kept so
            // TearDown can put them back.
            _previousAdapter = LogManager.Adapter;
            _userProfile = Environment.GetEnvironmentVariable("USERPROFILE");
            LogManager.Adapter = _log = new CapturingLoggerFactoryAdapter();
            _folder = Path.Combine(Path.GetTempPath(), "brisalia-web-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
        }

        [TearDown]
        public void TearDown()
        {
            LogManager.Adapter = _previousAdapter;
            Environment.SetEnvironmentVariable("USERPROFILE", _userProfile);
            // Clears the request context that some tests set, so later tests do not see a stale
            // request.
            HttpContext.Current = null;
            // Resets the registry so each test's registrations start from empty.
            SafeControllerRegistry.ResetInstanceForTesting();
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Only Error-level events count, so lower-level messages from the handlers do not affect
        /// the counts.
        /// </summary>
        private IEnumerable<string> Errors() => _log.LoggerEvents.Where(e => e.Level == LogLevel.Error).Select(e => e.RenderedMessage);

        [Test]
        public async Task UnhandledExceptionsAreReported()
        {
            var exceptionHandler = new DefaultGlobalExceptionHandler();
            // Without this provider, the handler does not add the remote exception's message to
            // the report that the assertions read.
            exceptionHandler.InstallHttpResponseExceptionInfoProvider();
            var config = new HttpConfiguration();
            config.Routes.MapHttpRoute("api", "api/{controller}/{id}");
            config.Filters.Add(new GlobalExceptionHandlerAttribute { GlobalExceptionHandler = exceptionHandler, ErrorProcessor = new ActionErrorProcessor() });

            // The in-memory HttpServer runs the whole Web API pipeline without opening a socket.
            var response = await new HttpClient(new HttpServer(config)).GetAsync("http://localhost/api/failing/7");

            Assert.AreEqual(HttpStatusCode.InternalServerError, response.StatusCode);
            StringAssert.Contains("INTERNAL_SERVER_ERROR", await response.Content.ReadAsStringAsync());
            // Single asserts that the failure was reported exactly once.
            var error = Errors().Single();
            foreach (var part in new[] { "UNHANDLED", "Url: http://localhost/api/failing/7", "Method: GET", "Action: Get", "Argument id: 7", "RemoteExceptionMessage: remote boom 7", "HttpResponseException" })
            {
                StringAssert.Contains(part, error);
            }
        }

        [Test]
        public void IgnoredExceptionsAreNotReportedAsErrors()
        {
            var handler = new DefaultGlobalExceptionHandler();
            handler.IgnoreExceptions(typeof(TimeoutException));
            IRequestContext At(string url) => new TestRequestContext { Url = new Uri(url), Method = "GET" };

            // Checks one quiet case per line: a cancellation, an ignored type, a 404 on /rss, any
            // exception under /metrics, and an aggregate made only of cancellations.
            handler.HandleException(new TaskCanceledException(), At("http://localhost/a"));
            handler.HandleException(new TimeoutException(), At("http://localhost/a"));
            handler.HandleException(new HttpException(404, "not found"), At("http://localhost/rss"));
            handler.HandleException(new InvalidOperationException(), At("http://localhost/metrics/cpu"));
            handler.HandleException(new AggregateException(new TaskCanceledException(), new OperationCanceledException()), At("http://localhost/a"));
            Assert.IsEmpty(Errors());

            // A 404 on another path, an aggregate containing a non-cancellation exception, and an
            // exception without request context each produce one error, three in total.
            handler.HandleException(new HttpException(404, "not found"), At("http://localhost/docs"));
            handler.HandleException(new AggregateException(new TaskCanceledException(), new InvalidOperationException()), At("http://localhost/a"));
            handler.HandleException(new ArgumentException("no request"));
            Assert.AreEqual(3, Errors().Count());
        }

        /// <summary>
        /// Builds a fake profile folder holding .bad.properties, which points at a channel folder
        /// with channel.properties and testapp/env.properties. USERPROFILE is redirected so startup
        /// finds that file there.
        /// </summary>
        private void WriteBadDogChannel(string greeting)
        {
            var channel = Path.Combine(_folder, "channel");
            Directory.CreateDirectory(Path.Combine(channel, "testapp"));
            File.WriteAllText(Path.Combine(_folder, ".bad.properties"), "channel=" + channel + "\n");
            File.WriteAllText(Path.Combine(channel, "channel.properties"), "name=test\n");
            File.WriteAllText(Path.Combine(channel, "testapp", "env.properties"), "greeting=" + greeting + "\n");
            Environment.SetEnvironmentVariable("USERPROFILE", _folder);
        }

        [Test]
        public void WebApplicationStartsAndCountsRequests()
        {
            WriteBadDogChannel("hello");
            // Registers FailingController so the TestWebApplication constructor's registry check
            // passes.
            SafeControllerRegistry.RegisterControllers(typeof(WebApplicationTests), SafeControllerRegistry.Api<FailingController>());
            var app = new TestWebApplication();

            app.Start();

            Assert.AreEqual("hello", TestWebApplication.Greeting);
            WebSecurityTests.MvcContext("http://localhost/page");
            app.BeginRequest();
            // The request id holds two space-separated parts, and the second is a counter. If the
            // first request gets "x 41", the next must get "x 42".
            var first = RequestLoggingContext.Properties["id"];
            WebSecurityTests.MvcContext("http://localhost/page");
            app.BeginRequest();
            Assert.AreEqual(long.Parse(first.Split(' ')[1]) + 1, long.Parse(RequestLoggingContext.Properties["id"].Split(' ')[1]));

            // Called after a request began, so the report picks up that request's URL from the
            // current context.
            TestWebApplication.HandleException(app.ExceptionHandler, new InvalidOperationException("late"));
            StringAssert.Contains("Url: http://localhost/page", Errors().Single());
        }

        [Test]
        public void UnregisteredControllerStopsTheApplication()
        {
            SafeControllerRegistry.RegisterControllers(typeof(WebApplicationTests));
            Assert.Throws<ControllerNotRegisteredException>(() => new TestWebApplication());
        }

        [Test]
        public async Task LogRecordsAreReadOverHttp()
        {
            var account = Guid.NewGuid();
            // Covers every filter case: an ERROR with a continuation line, an INFO below the level
            // limit, a WARN from another account, and a FATAL. The expected output lists newest
            // first, joins the continuation with CRLF, and takes the request id 3 from "[13 3]".
            File.WriteAllLines(Path.Combine(_folder, "app-web.log"), new[]
            {
                "2026-01-02 10:00:00,001 [ERROR][12 1][" + account + "] first failure",
                "  at some frame",
                "2026-01-02 10:00:01,002 [INFO][12 2][" + account + "] just info",
                "2026-01-02 10:00:02,003 [WARN][(null)][" + Guid.NewGuid() + "] other account",
                "2026-01-02 10:00:03,004 [FATAL][13 3][" + account + "] last failure",
            });
            // A rolled file with the ".1" suffix. Its record is expected after those from the
            // current file.
            File.WriteAllLines(Path.Combine(_folder, "app-web.log.1"), new[] { "2026-01-01 09:00:00,000 [WARN][(null)][" + account + "] rolled warning" });
            // Present in the folder but not among the included groups, so GetGroups must still
            // return only "app".
            File.WriteAllText(Path.Combine(_folder, "hidden-web.log"), "");
            var config = new HttpConfiguration();
            config.Routes.MapHttpRoute("log", "log/{action}/{id}", new { controller = "Log", id = RouteParameter.Optional });
            config.Services.Replace(typeof(IHttpControllerActivator), new LogControllerActivator(_folder, account));
            var client = new HttpClient(new HttpServer(config)) { BaseAddress = new Uri("http://localhost/") };

            var groups = await (await client.GetAsync("log/GetGroups")).Content.ReadAsAsync<string[]>();
            var records = await (await client.GetAsync("log/GetRecords/app?minLevel=Warn&limit=10")).Content.ReadAsAsync<LogRecord[]>();

            CollectionAssert.AreEqual(new[] { "app" }, groups);
            CollectionAssert.AreEqual(new[] { "last failure", "first failure\r\n  at some frame", "rolled warning" }, records.Select(r => r.Message));
            Assert.AreEqual(LogLevel.Fatal, records[0].Level);
            Assert.AreEqual(3, records[0].RequestId);
        }

        [Test]
        public void OneRequestAbstractionServesWebApiMvcAndTests()
        {
            // Upper-case "Q" and an encoded plus check that query names are matched regardless of
            // case and that %2B decodes to '+' rather than a space.
            var message = new HttpRequestMessage(HttpMethod.Get, "http://www.docs.example.com/api/x?Q=1%2B1");
            message.Headers.Add("Cookie", "c=v");
            message.Headers.Add("X-Id", "h");
            var webApi = message.Wrap(new HttpResponseMessage());
            // a client that names its own proxy and forwarded address is still known by its own address
            HttpContext.Current = new HttpContext(new TestWorkerRequest(new Uri("http://www.docs.example.com/api/x?q=1%2B1"),
                new Dictionary<string, string> { { "Cookie", "c=v" }, { "X-Id", "h" }, { "Via", "1.1 proxy" }, { "X-Forwarded-For", "203.0.113.9" } }));
            var mvc = new HttpContextWrapper(HttpContext.Current);
            var test = new TestRequestContext { Url = new Uri("http://www.docs.example.com/api/x"), Method = "GET", QueryParams = { { "q", "1+1" } }, Cookies = { { "c", "v" } } };

            // Every wrapper must answer identically for method, path, cookie, query parameter and
            // request-scope storage.
            foreach (var context in new[] { webApi, mvc.Wrap(), test })
            {
                Assert.AreEqual("GET", context.Method);
                Assert.AreEqual("/api/x", context.Url.AbsolutePath);
                Assert.AreEqual("v", context.GetCookie("c"));
                Assert.AreEqual("1+1", context.GetQueryParam("q"));
                Assert.IsFalse(context.TryGetRequestScopeObject<string>("k", out _));
                context.StoreRequestScopeObject("k", 5);
                Assert.AreEqual(5, context.GetRequestScopeObject<int>("k"));
                // The results differ by wrapper: MVC stores the cookie URL-encoded as "new+value",
                // while the test context keeps the raw text.
                context.SetCookie("s", "new value", "/");
            }

            Assert.AreEqual("h", webApi.GetRequestHeader("x-id"));
            Assert.AreEqual("h", mvc.Wrap().GetRequestHeader("X-ID"));
            Assert.AreEqual("10.0.0.7", mvc.Wrap().ClientIp);
            // The Web API wrapper takes ClientIp from the MVC context stored under this property,
            // so the next assertion depends on this line.
            message.Properties["MS_HttpContext"] = mvc;
            Assert.AreEqual("10.0.0.7", webApi.ClientIp);
            // The cookie domain is the host's last two labels with a leading dot. A host that is
            // an IP address gets no cookie host at all.
            Assert.AreEqual(".example.com", webApi.CookieDomain);
            Assert.AreEqual(".example.com", mvc.Wrap().CookieDomain);
            Assert.IsNull(RequestHelper.GetCookieHost(new Uri("http://10.1.2.3/")));
            Assert.AreEqual("new+value", mvc.Response.Cookies["s"].Value);
            Assert.AreEqual("new value", test.ResponseCookies["s"]);
        }

        [Test]
        public void QueryStringsAreParsed()
        {
            // A trailing '-' marks a descending column. Without it the column sorts ascending.
            var sort = QueryStringParsers.ParseSortColumns("CreatedDate-,LastName");
            Assert.AreEqual(("CreatedDate", SortDirection.Descending), (sort[0].Id, sort[0].Direction));
            Assert.AreEqual(("LastName", SortDirection.Ascending), (sort[1].Id, sort[1].Direction));
            // The format is "index,size".
            var page = QueryStringParsers.ParsePagination("2,50");
            Assert.AreEqual((2, 50), (page.Index, page.Size));
            CollectionAssert.AreEqual(new long[] { 1, 20 }, QueryStringParsers.ParseIntegers("1,20"));

            // Two full year-month-day values give a day range, and a single year-month gives a
            // month. Mixing granularities or supplying too many parts throws ArgumentException.
            var range = QueryStringParsers.ParseDateRange("2016-01-01,2017-01-02");
            Assert.AreEqual(DateRangeType.YEAR_MONTH_DAY_RANGE, range.Type);
            Assert.AreEqual(new DateTime(2017, 1, 2), range.To.ToDateTime());
            Assert.AreEqual(DateRangeType.YEAR_MONTH, QueryStringParsers.ParseDateRange("2016-10").Type);
            Assert.Throws<ArgumentException>(() => QueryStringParsers.ParseDateRange("2016-10,2017-01-02"));
            Assert.Throws<ArgumentException>(() => QueryStringParsers.ParseDateRange("2016-10-01-02"));
        }
    }
}
