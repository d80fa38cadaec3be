/*
 * Exercises the HTTP client helpers against a stub web viewer server that is started once for the
 * fixture on a free loopback port and requires an API key header. The helpers covered are the
 * static Http calls, connection groups, HttpClient extensions, the Uri query and path helpers, and
 * HttpValueLoader. The server is shared, so the tests use separate account keys and avoid touching
 * each other's data. A raw TCP server that resets its first connection, a refused port and
 * disposed clients check the retry and failure paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Brisalia.Commons.Client.Http;
using Newtonsoft.Json.Linq;
using NUnit.Framework;

namespace Brisalia.Tests.Http
{
    using Http = Brisalia.Commons.Client.Http.Http;
    using HttpRequestException = Brisalia.Commons.Client.Http.HttpRequestException;

    [TestFixture]
    public class HttpTests
    {
        /// <summary>
        /// The stub server is started with this key, and Key sends it as a header on the calls that
        /// need it.
        /// </summary>
        private const string ApiKey = "http-tests-key";
        private static readonly Dictionary<string, string> Key = new Dictionary<string, string> { ["X-VITR-API-KEY"] = ApiKey };
        private Stubs.WebViewerServer.WebViewerServer _server;

        /// <summary>
        /// Binding to port 0 makes the OS choose a free port; the listener is stopped so the caller
        /// can bind that port or use it as an address where nothing is listening.
        /// </summary>
        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [OneTimeSetUp]
        public void StartServer()
        {
            _server = new Stubs.WebViewerServer.WebViewerServer(FreePort(), ApiKey);
            _server.Start();
        }

        [OneTimeTearDown]
        public void StopServer() => _server.Dispose();

        /// <summary>
        /// Resolves a path against the server's base address with the same MakeRelative helper
        /// tested below.
        /// </summary>
        private Uri Url(string path) => _server.BaseUri.MakeRelative(path);

        /// <summary>
        /// Builds the multipart form: the settings part is an anonymous object and the rawfile part
        /// is a stream. A new stream is made on each call so every upload reads it from the start.
        /// </summary>
        private static Dictionary<string, object> Upload(string account, string key) => new Dictionary<string, object>
        {
            ["settings"] = new { ExternalAccountId = account, ExternalKey = key },
            ["rawfile"] = new MemoryStream(Encoding.UTF8.GetBytes("file of " + key))
        };

        [Test]
        public async Task StaticHttpSendsJsonPlainAndMultipartCalls()
        {
            // The created document's Alias addresses the later update, and the update must keep
            // the same Id.
            var created = await Http.SendMultipartMessage<JObject>(HttpMethod.Post, Url("Document"), Upload("acc1", "doc1"), headers: Key);
            Assert.AreEqual("doc1", (string)created["ExternalKey"]);

            var updated = Http.SendMultipartMessageSync<JObject>(HttpMethod.Put, Url("Document/" + created["Alias"]), Upload("acc1", "doc1b"), headers: Key);
            Assert.AreEqual(created["Id"], updated["Id"]);

            // The first change from an empty old password succeeds and sets "pw". Repeating it
            // with an empty old password is expected to fail with HttpResponseException.
            Http.PostSync(Url("Document/ChangePassword"), new { ExternalAccountId = "acc1", ExternalDocumentKey = "doc1b", OldPassword = "", NewPassword = "pw" }, headers: Key);
            Assert.Throws<HttpResponseException>(() => Http.PostSync(Url("Document/ChangePassword"), new { ExternalAccountId = "acc1", ExternalDocumentKey = "doc1b", OldPassword = "", NewPassword = "x" }, headers: Key));
            // The login call sends no key header and must return a modulus of exactly 512
            // uppercase hexadecimal digits.
            var login = Http.PutForJsonSync<JObject>(Url("api/1.0/login/"));
            Assert.That((string)login["Modulus"], Does.Match("^[0-9A-F]{512}$"));

            // Deleting the account works once; the second delete of the same account must fail.
            await Http.Delete(Url("Account/acc1"), headers: Key);
            Assert.ThrowsAsync<HttpResponseException>(() => Http.Delete(Url("Account/acc1"), headers: Key));
            var events = await Http.GetForJson<JObject>(Url("AnalyticsEvents"), headers: Key);
            Assert.AreEqual(false, (bool)events["HasMore"]);
        }

        [Test]
        public async Task ConnectionGroupAndHttpClientExtensionsSendTheSameCalls()
        {
            // Repeats the calls through a connection group over DefaultHttpClientBackend and
            // through HttpClient extension methods; disposing the backend ends the group's
            // connections.
            using (var backend = new DefaultHttpClientBackend(new DefaultHttpSafeBackend()))
            {
                var group = Http.CreateConnectionGroup(backend);
                var created = group.SendMultipartMessageSync<JObject>(HttpMethod.Post, Url("Document"), Upload("acc2", "doc2"), headers: Key);
                await group.Post(Url("Document/ChangePassword"), new { ExternalAccountId = "acc2", ExternalDocumentKey = "doc2", NewPassword = "pw" }, headers: Key);
                Assert.AreEqual(false, (bool)(await group.GetForJson<JObject>(Url("AnalyticsEvents"), headers: Key))["HasMore"]);

                using (var client = new HttpClient())
                {
                    var updated = await client.SendMultipartMessage<JObject>(HttpMethod.Put, Url("Document/" + created["Alias"]), Upload("acc2", "doc2"), headers: Key);
                    Assert.AreEqual(created["Alias"], updated["Alias"]);
                    // The document is deleted by query parameters instead of a path, and the
                    // account delete that follows is expected to fail.
                    client.DeleteSync(Url("Document").MakeQuery(new Dictionary<string, string> { ["externalAccountKey"] = "acc2", ["externalKey"] = "doc2" }), headers: Key);
                    Assert.Throws<HttpResponseException>(() => client.DeleteSync(Url("Account/acc2"), headers: Key));
                }
            }
        }

        [Test]
        public void UriExtensionJoinsPathsAndEscapesQueryPairs()
        {
            // A worked case: the path joins onto the base path with a single slash, and an
            // existing query "q=1" is kept first. The pair with an empty key is dropped, and an
            // empty value stays as "x=". The space becomes %20, the characters & = / are escaped,
            // and é is encoded as UTF-8 %C3%A9. A base with a trailing slash also yields one
            // slash, and a bare host gains the root "/".
            var pairs = new Dictionary<string, string> { ["a b"] = "c&d=é/", [""] = "skipped", ["x"] = "" };
            Assert.AreEqual("http://host:81/api/v1/Document/7?q=1&a%20b=c%26d%3D%C3%A9%2F&x=",
                new Uri("http://host:81/api/v1?q=1").MakeRelative("/Document/7", pairs).AbsoluteUri);
            Assert.AreEqual("http://host/api/Document?a%20b=c%26d%3D%C3%A9%2F&x=", new Uri("http://host/api/").MakeRelative("Document", pairs).AbsoluteUri);
            Assert.AreEqual("http://host/?k=v", new Uri("http://host").MakeQuery(new Dictionary<string, string> { ["k"] = "v" }).AbsoluteUri);
        }

        [Test]
        public void ValueLoaderGetsJson()
        {
            // The loader gets a URL with its own query and the key dictionary as headers; with no
            // events posted, Events is empty and HasMore is false.
            var value = new HttpValueLoader<JObject>(Url("AnalyticsEvents?limit=5"), Key).LoadValue();
            Assert.AreEqual(false, (bool)value["HasMore"]);
            CollectionAssert.IsEmpty((JArray)value["Events"]);
        }

        [Test]
        public void FailedCallsCarryTheErrorBody()
        {
            // The error body of a failed call is parsed into ResponseData. The exception message
            // includes the HTTP method, and a wrong key also fails the asynchronous call.
            var sync = Assert.Throws<HttpResponseException>(() => Http.DeleteSync(Url("Account/nobody"), headers: Key));
            Assert.AreEqual("No account has the key 'nobody'.", (string)sync.ResponseData.Message);
            StringAssert.Contains("DELETE", sync.Message);

            Assert.ThrowsAsync<HttpResponseException>(() => Http.GetForJson<JObject>(Url("AnalyticsEvents"), headers: new Dictionary<string, string> { ["X-VITR-API-KEY"] = "wrong" }));
        }

        [Test]
        public void SocketErrorsAreRetriedOnAFreshClientThenGiveUp()
        {
            // The first connection is reset, so a result of connection 2 shows that the group
            // retried once on a new connection and received the answer.
            using (var server = new ResettingServer())
            using (var backend = new DefaultHttpClientBackend())
            {
                Assert.AreEqual(2, (int)Http.CreateConnectionGroup(backend).GetForJsonSync<JObject>(server.Uri)["Connection"]);
            }

            // Nothing listens on a freshly freed port, so the call must end in exactly
            // HttpRequestException, whose message includes the URL.
            var refused = new Uri("http://127.0.0.1:" + FreePort() + "/");
            var ex = Assert.Throws<HttpRequestException>(() => Http.GetForJsonSync<JObject>(refused));
            StringAssert.Contains(refused.ToString(), ex.Message);

            // Even when every client is already disposed, the call must still surface as
            // HttpRequestException, since Assert.Throws matches the exact exception type.
            var disposed = new DefaultHttpSafeBackend { HttpClientFactory = new DisposedClients() };
            Assert.Throws<HttpRequestException>(() => Http.CreateConnectionGroup(new DefaultHttpClientBackend(disposed)).GetForJsonSync<JObject>(refused));
        }

        /// <summary>Hands out clients that are already disposed, as a concurrent reconnect leaves them.</summary>
        private sealed class DisposedClients : IHttpClientFactory
        {
            /// <summary>
            /// The client is disposed before it is returned, so any request on it fails inside
            /// HttpClient with ObjectDisposedException.
            /// </summary>
            public HttpClient CreateHttpClient()
            {
                var client = new HttpClient();
                client.Dispose();
                return client;
            }
        }

        /// <summary>Answers HTTP on 127.0.0.1 with the number of the connection, resetting the first one it accepts.</summary>
        private sealed class ResettingServer : IDisposable
        {
            /// <summary>
            /// Port 0 lets the OS choose the port, which Uri reads back from the bound endpoint.
            /// </summary>
            private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
            /// <summary>
            /// Numbers the accepted connections from 1 over the server's lifetime, so the count
            /// also tells the client how many connections reached the server.
            /// </summary>
            private int _connections;

            public ResettingServer()
            {
                _listener.Start();
                Task.Run(Serve);
            }

            public Uri Uri => new Uri("http://127.0.0.1:" + ((IPEndPoint)_listener.LocalEndpoint).Port + "/count");

            /// <summary>
            /// Stopping the listener makes the pending accept throw, which ends Serve.
            /// </summary>
            public void Dispose() => _listener.Stop();

            private async Task Serve()
            {
                while (true)
                {
                    TcpClient client;
                    try { client = await _listener.AcceptTcpClientAsync(); }
                    catch (Exception) { return; }
                    using (client)
                    {
                        var stream = client.GetStream();
                        var request = new StringBuilder();
                        var buffer = new byte[4096];
                        // Reads until the blank line that ends the headers; the GET request has no
                        // body, so nothing else needs reading.
                        while (!request.ToString().Contains("\r\n\r\n"))
                            request.Append(Encoding.ASCII.GetString(buffer, 0, await stream.ReadAsync(buffer, 0, buffer.Length)));
                        var connection = Interlocked.Increment(ref _connections);
                        if (connection == 1)
                        {
                            // Lingering on with a zero timeout makes Close send a TCP reset
                            // instead of an orderly shutdown, so the client sees a socket error
                            // rather than an empty response.
                            client.Client.LingerState = new LingerOption(true, 0);
                            client.Client.Close();
                            continue;
                        }
                        var body = "{\"Connection\":" + connection + "}";
                        // The exact Content-Length and Connection: close tell the client where the
                        // body ends and that the connection is not reused.
                        var answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n" + body);
                        await stream.WriteAsync(answer, 0, answer.Length);
                    }
                }
            }
        }
    }
}
