/*
 * Runs the Web Viewer client against a stub server started once on a free port for the whole
 * fixture and disposed at the end. All tests share one server and one client, so each test uses
 * its own account id to keep its documents apart. Tests cover document upload, update, password
 * change and deletion, account deletion, the unlock flow through WvUnlockClient with analytics
 * paging, and the escaping of reserved characters in account ids and keys.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Brisalia.Commons.Client.Http;
using Brisalia.WebViewer.Client;
using Brisalia.WebViewer.Client.WvUnlockClient;
using Brisalia.WebViewer.Contracts;
using NUnit.Framework;

namespace Brisalia.Tests.WebViewer
{
    [TestFixture]
    public class WebViewerTests
    {
        /// <summary>
        /// The stub server and the client are built with this same key.
        /// </summary>
        private const string ApiKey = "webviewer-tests-key";
        private Stubs.WebViewerServer.WebViewerServer _server;
        private IWebViewerClient _client;

        [OneTimeSetUp]
        public void StartServer()
        {
            _server = new Stubs.WebViewerServer.WebViewerServer(Http.HttpTests.FreePort(), ApiKey);
            _server.Start();
            _client = new WebViewerClientFactory().Create(_server.BaseUri, ApiKey);
        }

        [OneTimeTearDown]
        public void StopServer() => _server.Dispose();

        /// <summary>
        /// Wraps text as UTF-8 upload content; the tests never inspect the bytes.
        /// </summary>
        private static Stream File(string text) => new MemoryStream(Encoding.UTF8.GetBytes(text));

        [Test]
        public async Task ManagesDocumentsAndAccounts()
        {
            var document = new Document { ExternalAccountId = "acc5", ExternalKey = "report", EncryptionPassword = "old", DocumentMetadata = new DocumentMetadata { Title = "Report" } };
            var uploaded = await _client.UploadDocument(document, File("pdf"));
            // The web link is expected to be the server base URI plus "view/" and the document's
            // alias.
            Assert.AreEqual(new Uri(_server.BaseUri, "view/" + uploaded.Alias), uploaded.WebLink);

            // The update identifies the document by the alias returned from the upload.
            document.Alias = uploaded.Alias;
            document.DocumentMetadata.Title = "Report, second edition";
            document.EncryptionPassword = "updated";
            await _client.UpdateDocumentInfo(document);
            var package = await _client.UploadProtectedPackage(new Document { ExternalAccountId = "acc5", ExternalKey = "package" }, File("package"));
            Assert.AreNotEqual(uploaded.Alias, package.Alias);

            await _client.ChangePassword(new DocumentPasswordChange { ExternalAccountId = "acc5", ExternalDocumentKey = "report", OldPassword = "updated", NewPassword = "new" });
            // The password is now "new", so repeating the change with "updated" is expected to
            // fail.
            Assert.ThrowsAsync<HttpResponseException>(() => _client.ChangePassword(new DocumentPasswordChange { ExternalAccountId = "acc5", ExternalDocumentKey = "report", OldPassword = "updated", NewPassword = "x" }));

            await _client.DeleteDocument("acc5", "package");
            // The document is already gone, so deleting it a second time is expected to fail.
            Assert.ThrowsAsync<HttpResponseException>(() => _client.DeleteDocument("acc5", "package"));
            _client.DeleteAccountSync("acc5");
            Assert.ThrowsAsync<HttpResponseException>(() => _client.DeleteAccount("acc5"));
        }

        [Test]
        public async Task UnlocksDocumentWithRsaWrappedCredentials()
        {
            var uploaded = await _client.UploadDocument(new Document { ExternalAccountId = "acc6", ExternalKey = "secret-doc", EncryptionPassword = "s3cret" }, File("pdf"));
            // The unlock client takes the base URI without its trailing slash.
            var unlock = new WvUnlockClient(new HttpClient(), _server.BaseUri.ToString().TrimEnd('/'));

            var opened = await unlock.UnlockDocumentWithLbData("reader@example.com", "s3cret", uploaded.Alias);
            Assert.AreEqual(uploaded.WebLink.ToString(), opened.Result.RedirectTo);
            Assert.AreEqual(_server.BaseUri.Authority, opened.ServedBy);
            // Login data fetched separately can be passed in and used for a second reader.
            await unlock.UnlockDocument("second@example.com", "s3cret", uploaded.Alias, await unlock.GetLoginData());

            var refused = await unlock.UnlockDocument("reader@example.com", "wrong", uploaded.Alias);
            Assert.AreEqual("The username or password is wrong.", refused.Message);
            Assert.IsNull(refused.RedirectTo);

            // A page size of 1 returns only the first reader's event and reports more to come. The
            // call with null is expected to return only the second reader's event, so the refused
            // unlock with the wrong password is not counted.
            var first = _client.GetAnalyticsEventsSync(1);
            Assert.IsTrue(first.HasMore);
            Assert.AreEqual("reader@example.com", first.Events.Single().ReaderKey);
            var rest = _client.GetAnalyticsEventsSync(null);
            Assert.AreEqual(new[] { "second@example.com" }, rest.Events.Select(e => e.ReaderKey));
            Assert.AreEqual("secret-doc", rest.Events[0].DocumentKey);
        }

        [Test]
        public async Task KeysWithReservedCharactersAreEscaped()
        {
            // Both strings contain slash, space, ampersand, question mark, equals sign and a
            // non-ASCII letter. Deleting the exact key must not remove "q1 report", which is the
            // part of the key before '?'.
            const string account = "acme / sales & co";
            const string key = "q1 report?v=2&draft=é";
            await _client.UploadDocument(new Document { ExternalAccountId = account, ExternalKey = key }, File("a"));
            await _client.UploadDocument(new Document { ExternalAccountId = account, ExternalKey = "q1 report" }, File("b"));

            await _client.DeleteDocument(account, key);
            Assert.ThrowsAsync<HttpResponseException>(() => _client.DeleteDocument(account, key));
            await _client.DeleteAccount(account);
            // Deleting the account is expected to remove its remaining document as well.
            Assert.ThrowsAsync<HttpResponseException>(() => _client.DeleteDocument(account, "q1 report"));
        }
    }
}
