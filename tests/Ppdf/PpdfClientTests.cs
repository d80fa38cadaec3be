/*
 * Runs the ppdf client against an in-process stub server on a free local port, and checks each
 * client call by its effect on the server rather than through mocks. The one-time setup starts the
 * server with a single staff credential and logs in once. It stores the resulting session and
 * account tokens in _session for the tests to reuse. It also creates a "default" policy and writes
 * a tiny PDF file to the temp folder, which the uploads read. Tests share this server state, so
 * they use their own folder names or a fresh account from NewAccount to keep their assertions
 * independent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Brisalia.Auth.Contracts;
using Brisalia.Auth.Contracts.Reports;
using Brisalia.Commons.Client.Http;
using Brisalia.ppdf.Client;
using Brisalia.ppdf.Contracts;
using Brisalia.Stubs.PpdfServer;
using Newtonsoft.Json;
using NUnit.Framework;
using OutlookDocument = Brisalia.WebViewer.Contracts.OutlookDocument;
using OutlookPermissionRequest = Brisalia.WebViewer.Contracts.OutlookPermissionRequest;
using Version = Brisalia.ppdf.Contracts.Version;
using Watermark = Brisalia.ppdf.Contracts.Watermark;

namespace Brisalia.Tests.Ppdf
{
    [TestFixture]
    public class PpdfClientTests
    {
        private const string User = "staff";
        /// <summary>
        /// A new value per fixture instance, so the credential given to the stub server and the one
        /// used for logins match within this run.
        /// </summary>
        private readonly string _password = Guid.NewGuid().ToString("N");
        private PpdfServer _server;
        private Client _client;
        private RequestContext _session;
        private string _pdf;

        [OneTimeSetUp]
        public async Task Start()
        {
            // Asks the HTTP tests' helper for an unused port so the stub server does not collide
            // with anything already listening.
            var port = Http.HttpTests.FreePort();
            // The stub takes credentials as "login:password" strings. Routing its log to
            // TestContext.Progress makes server output appear live in the test run.
            _server = new PpdfServer(port, new[] { User + ":" + _password }) { Log = TestContext.Progress };
            _server.Start();
            // Both URI arguments point at the stub, so whichever base the client uses for a call,
            // the request reaches this server.
            _client = new Client(_server.BaseUri, _server.BaseUri);
            var login = await _client.PpdfLogin(new Credentials { Login = User, Password = _password });
            // Acts on the first account returned by login. LoginGivesASessionOnTheUsersAccount
            // checks that the server's account for this user is among those returned.
            _session = new RequestContext { SessionToken = login.ApiSession.Token, AccountToken = login.Accounts.First().Id };
            // Gives the account a policy before any upload. SecuresDocumentsInFolders later reads
            // version.Document.PolicyId.Value, which throws if the uploaded document carries no
            // policy.
            await _client.CreatePolicy(_session, new Policy { Name = "default", Type = "UNIQUE", ContentType = "" });
            _pdf = Path.Combine(Path.GetTempPath(), "brisalia-ppdf-" + Guid.NewGuid().ToString("N") + ".pdf");
            // Writes only a PDF header, one empty object and the end-of-file marker.
            // DownloadsCopiesFindsAndDeletesDocuments compares downloaded bytes against this exact
            // content.
            File.WriteAllText(_pdf, "%PDF-1.4\n1 0 obj << >> endobj\n%%EOF\n");
        }

        [OneTimeTearDown]
        public void Stop()
        {
            // Disposes the client before the server it talks to; the temp PDF is removed last.
            _client.Dispose();
            _server.Dispose();
            File.Delete(_pdf);
        }

        /// <summary>
        /// CreateAccount returns the raw HTTP response, so the body is deserialized to learn the
        /// new account's Id. The returned context keeps the staff session token but switches the
        /// account token, so calls made with it act on the new account only.
        /// </summary>
        private async Task<RequestContext> NewAccount(string name)
        {
            var response = await _client.CreateAccount(_session, new Account { Name = name });
            var account = JsonConvert.DeserializeObject<Account>(await response.Content.ReadAsStringAsync());
            return new RequestContext { SessionToken = _session.SessionToken, AccountToken = account.Id };
        }

        /// <summary>
        /// Formats the GUID as "0x" followed by the bytes of ToByteArray in array order. That order
        /// stores the first three fields little-endian, so 00112233-4455-6677-8899-aabbccddeeff
        /// becomes 0x33221100554477668899AABBCCDDEEFF rather than the digits in ToString order.
        /// </summary>
        private static string Hex(Guid id) => "0x" + BitConverter.ToString(id.ToByteArray()).Replace("-", "");

        [Test]
        public async Task LoginGivesASessionOnTheUsersAccount()
        {
            // A second login, separate from the one in setup, so this test checks a fresh session.
            var login = await _client.PpdfLogin(new Credentials { Login = User, Password = _password });

            Assert.AreNotEqual(Guid.Empty, login.ApiSession.Token);
            CollectionAssert.Contains(login.Accounts.Select(a => a.Id), _server.AccountOf(User));
        }

        [Test]
        public void RefusedLoginsEndInTheClientsErrors()
        {
            // The client turns refused credentials into an IOException that carries this exact
            // message.
            var wrongPassword = Assert.ThrowsAsync<IOException>(() => _client.PpdfLogin(new Credentials { Login = User, Password = "wrong" }));
            Assert.AreEqual("Invalid username or password", wrongPassword.Message);
            // A random session token unknown to the server, paired with a valid account token,
            // isolates the session check. The client reports the rejection as
            // UnauthorizedAccessException.
            var noSession = new RequestContext { SessionToken = Guid.NewGuid(), AccountToken = _session.AccountToken };
            Assert.ThrowsAsync<UnauthorizedAccessException>(() => _client.GetPolicies(noSession));
        }

        [Test]
        public async Task SecuresDocumentsInFolders()
        {
            // Uploads into a folder given by name. The following lookup by that name must return
            // the folder the document landed in, as the first assertion checks.
            var version = await _client.UploadPDF(_session, _pdf, null, "Secured");
            var folderId = await _client.GetFolderId(_session, "Secured");
            // Second document, titled "later" and sent through the async API. FindByDocName and
            // UploadOrUpdatePDFTrueAsync below locate it by that title.
            var asyncVersion = await _client.UploadPDF(_session, _pdf, null, "Secured", "later", asyncApi: true);
            // Reuploading by document id must keep the document but create a new version, which
            // the Id and DocumentId assertions check.
            var reuploaded = await _client.ReuploadPDF(_session, _pdf, version.DocumentId.ToString(), null);
            var found = await _client.FindByDocName(_session, folderId, "later");
            // Because a document titled "later" already exists in the folder, this call is
            // expected to add a version to it rather than create a new document.
            var updated = await _client.UploadOrUpdatePDFTrueAsync(_session, _pdf, "later", version.Document.PolicyId.Value, folderId);

            Assert.AreEqual(folderId, version.Document.FolderId);
            // Uses a subset check because other tests add their own folders to the shared account.
            CollectionAssert.IsSubsetOf(new[] { "Main Folder", "Secured" }, (await _client.GetFolders(_session)).Results.Select(f => f.Name));
            Assert.AreEqual(version.DocumentId, reuploaded.DocumentId);
            Assert.AreNotEqual(version.Id, reuploaded.Id);
            Assert.AreEqual(asyncVersion.DocumentId, found.Id);
            Assert.AreEqual(asyncVersion.DocumentId, updated.DocumentId);
            Assert.AreNotEqual(asyncVersion.Id, updated.Id);
        }

        [Test]
        public async Task DownloadsCopiesFindsAndDeletesDocuments()
        {
            var version = await _client.UploadPDF(_session, _pdf, null, "Copies");
            var downloaded = new MemoryStream();
            await _client.DownloadPdf(_session, version.DownloadUrl, downloaded);
            var copy = await _client.CopyPDF(_session, new CopyDocumentVersionRequest { VersionId = version.Id, FileName = "copy" });
            var unique = new MemoryStream();
            // Writes a per-copy variant of the document. The assertion below only requires it to
            // be longer than the plain download.
            await _client.CreateUnique(_session, new UniqueDoc { DocCode = version.DocCode, UniqueDocCopyId = "copy-1" }, unique);

            CollectionAssert.AreEqual(File.ReadAllBytes(_pdf), downloaded.ToArray());
            // Looks the version up by the hex form produced by Hex, so that method's byte order
            // must match what the server expects.
            Assert.AreEqual(version.Id, (await _client.FindByVersionIdHex(_session, Hex(version.Id))).Id);
            Assert.AreEqual("copy", copy.Document.Title);
            Assert.AreNotEqual(version.DocumentId, copy.DocumentId);
            Assert.That(unique.Length, Is.GreaterThan(downloaded.Length));

            // One document is removed singly and the copy through the batch call, so both delete
            // paths run. A lookup of the deleted copy then fails with HttpResponseException,
            // unlike the IOException used by other calls.
            await _client.DeletePdf(_session, version.DocumentId);
            await _client.DeletePdfs(_session, new[] { copy.DocumentId });
            Assert.ThrowsAsync<HttpResponseException>(() => _client.FindByVersionIdHex(_session, Hex(copy.Id)));
        }

        [Test]
        public async Task MissingDocumentsEndInTheClientsErrors()
        {
            // Uploads and deletes at once, so every call below targets a document that no longer
            // exists.
            var version = await _client.UploadPDF(_session, _pdf, null, "Missing");
            await _client.DeletePdf(_session, version.DocumentId);

            var download = Assert.ThrowsAsync<IOException>(() => _client.DownloadPdf(_session, version.DownloadUrl, new MemoryStream()));
            // The client's IOException message includes the HTTP status name of the failed
            // download.
            StringAssert.Contains("Response status code: NotFound", download.Message);
            Assert.ThrowsAsync<IOException>(() => _client.DeletePdf(_session, version.DocumentId));
            Assert.ThrowsAsync<IOException>(() => _client.ReuploadPDF(_session, _pdf, version.DocumentId.ToString(), null));
        }

        [Test]
        public async Task ReprocessesAFolderAndFollowsTheProcessing()
        {
            // The folder is created explicitly, and the upload names the same folder. The
            // single-result assertion requires that the version is the only one in it.
            var folder = await _client.CreateFolder(_session, new Folder { Name = "Reprocessed" });
            var version = await _client.UploadPDF(_session, _pdf, null, "Reprocessed");
            var strict = await _client.CreatePolicy(_session, new Policy { Name = "strict", Type = "UNIQUE", ContentType = "", PrintType = "none" });

            // Maps content type "std" to the strict policy and limits processing to that type. The
            // assertions expect the uploaded version to end up with the strict policy.
            await _client.Reprocess(_session, new ReprocessContext
            {
                FolderId = folder.Id,
                SetPoliciesForContentType = new Dictionary<string, Guid> { ["std"] = strict.Id },
                RestritProcessingForContentType = new HashSet<string> { "std" }
            });
            var recent = await _client.GetMostRecentVersionsByFolderId(_session, folder.Id, new Page { Index = 0, Size = 10 });
            var progress = await _client.GetProgressInfo(_session, version.Id);
            // Polls at most 100 times, 20 ms apart (roughly two seconds), until the ProtectPdf
            // step reports 100. If processing never finishes, the final assertion fails instead of
            // the loop hanging.
            for (var i = 0; i < 100 && progress[ProcessingStep.ProtectPdf].Progress < 100; i++)
            {
                await Task.Delay(20);
                progress = await _client.GetProgressInfo(_session, version.Id);
            }

            Assert.AreEqual(version.Id, recent.Results.Single().Id);
            Assert.AreEqual(strict.Id, recent.Results.Single().Document.PolicyId);
            Assert.AreEqual(100, progress[ProcessingStep.ProtectPdf].Progress);
        }

        [Test]
        public async Task CreatesUpdatesAndDeletesAccounts()
        {
            var branch = await NewAccount("Branch");
            // Uses the new account's id with a new name, so UpdateAccount renames the existing
            // account instead of creating one.
            var account = new Account { Id = branch.AccountToken, Name = "Branch office" };

            await _client.UpdateAccount(_session, account);
            // Reads the name back through the branch account's own context, proving the update was
            // stored on that account.
            Assert.AreEqual("Branch office", (await _client.GetPortalSettings(branch)).AccountName);
            await _client.DeleteAccount(_session, account.Id);
            // A second delete of the same account fails with IOException.
            Assert.ThrowsAsync<IOException>(() => _client.DeleteAccount(_session, account.Id));
        }

        [Test]
        public async Task KeepsPoliciesFormsWatermarksFoldersAndTags()
        {
            // Takes the account's first form, so the stub must provide at least one.
            var form = (await _client.GetForms(_session)).Results.First();
            var policy = await _client.CreatePolicy(_session, new Policy { Name = "with form", Type = "UNIQUE", ContentType = "", FormId = form.Id });
            var watermark = await _client.CreateWatermark(_session, new Watermark
            {
                Name = "Confidential", SetContentAt = Watermark.WATERMARK_SET_AT_DOCUMENT_UNLOCK_TIME, FontName = "Arial", Color = "#FF0000", Opacity = 0.5m
            });
            // DeleteWatermark returns the response instead of throwing. Deleting twice therefore
            // yields OK and then NotFound.
            var deleted = await _client.DeleteWatermark(_session, watermark.Id);
            var deletedAgain = await _client.DeleteWatermark(_session, watermark.Id);
            var parent = await _client.CreateFolder(_session, new Folder { Name = "Parent" });
            var child = await _client.CreateFolder(_session, new Folder { Name = "Child", ParentFolderId = parent.Id });

            Assert.AreEqual(form.Id, (await _client.GetPolicies(_session)).Results.Single(p => p.Id == policy.Id).FormId);
            Assert.AreNotEqual(Guid.Empty, watermark.Id);
            Assert.AreEqual(HttpStatusCode.OK, deleted.StatusCode);
            Assert.AreEqual(HttpStatusCode.NotFound, deletedAgain.StatusCode);
            Assert.AreEqual(parent.Id, (await _client.GetFolderById(_session, child.Id)).ParentFolderId);
            // A freshly created account has no tags, so the list is empty rather than inherited
            // from the staff account.
            CollectionAssert.IsEmpty(await _client.GetTags(await NewAccount("Untagged")));
        }

        [Test]
        public async Task GivesOutlookReadersPermission()
        {
            var version = await _client.UploadPDF(_session, _pdf, null, "Outlook");
            // Creates a reader on the staff account who has no permission on the uploaded document
            // yet.
            await _client.CreateUser(_session, new Reader { Username = "ann@example.com", Password = "pw" });
            // Wraps the identical unlock call so it can run before and after permission is
            // granted, with only the permission differing.
            Func<Task<FormSubmitResult>> unlock = () =>
                _client.UnlockUser(new Credentials { Login = "ann@example.com", Password = "pw" }, _session.AccountToken, version, "device", "", "127.0.0.1");
            var beforePermission = await unlock();

            // Grants access by reader e-mail and by document id plus doc code. The second unlock
            // must then succeed.
            await _client.SetReaderPermission(new OutlookPermissionRequest
            {
                Emails = new List<string> { "ann@example.com" },
                Documents = new List<OutlookDocument> { new OutlookDocument { DocumentId = version.DocumentId, DocCode = version.DocCode } },
                ActivationUri = new Uri("http://127.0.0.1/activate")
            }, _session);

            Assert.AreEqual(ResultAction.DoNotUnlockDocument, beforePermission.Result);
            Assert.AreEqual(ResultAction.UnlockDocument, (await unlock()).Result);
        }

        [Test]
        public async Task KeepsStaffProfilesSettingsRolesAndUsers()
        {
            // Reads, modifies and writes back the full settings object, so fields that are not
            // changed keep their current values.
            var settings = await _client.GetPortalSettings(_session);
            settings.PortalAlias = "brisalia";
            await _client.SetPortalSettings(_session, settings);
            // The client returns the raw response, so the body is deserialized to get the new
            // staff user's Id.
            var created = await _client.CreateStaffUser(_session, new StaffUser { Username = "editor", Password = "secret", Roles = { "Editor" } });
            var staffUser = JsonConvert.DeserializeObject<StaffUser>(await created.Content.ReadAsStringAsync());

            Assert.AreEqual(User, (await _client.GetMyProfile(_session)).Username);
            Assert.AreEqual("brisalia", (await _client.GetPortalSettings(_session)).PortalAlias);
            CollectionAssert.Contains((await _client.GetRoles(_session)).Select(r => r.Name), "Editor");
            // GetStaffUser returns a response while the user exists. After deletion the same call
            // throws HttpResponseException.
            Assert.AreEqual(HttpStatusCode.OK, (await _client.GetStaffUser(_session, staffUser.Id)).StatusCode);
            await _client.DeleteStaffUser(_session, staffUser.Id);
            Assert.ThrowsAsync<HttpResponseException>(() => _client.GetStaffUser(_session, staffUser.Id));
        }

        [Test]
        public async Task KeepsReadersAccessPoliciesAndAccountSettings()
        {
            // A separate account, so setting its global access policy leaves the shared account's
            // behaviour unchanged for other tests.
            var eip = await NewAccount("Readers");
            var reader = await _client.CreateUser(eip, new Reader { Username = "bob", Password = "pw" });
            // Uses the access-policy overload of CreatePolicy, limiting opens to one.
            var policy = await _client.CreatePolicy(eip, new AccessPolicy { Name = "one open", OpenLimit = 1 });
            await _client.SetGlobalSettings(eip, new AccountSettings { GlobalAccessPolicy = policy.Id });
            var settings = await _client.GetAccountSettings(eip);
            // Picks the first offered time zone. SetAccountSettings must echo it back in its
            // result.
            settings.Timezone = (await _client.GetTimeZones(eip)).First().Id;

            Assert.AreEqual(reader.Id, (await _client.FindReaderByUsername(eip, "bob")).Id);
            Assert.AreEqual("bob", (await _client.FindReaderById(eip, reader.Id)).Username);
            Assert.AreEqual(policy.Id, settings.GlobalAccessPolicy);
            Assert.AreEqual(settings.Timezone, (await _client.SetAccountSettings(eip, settings)).Timezone);
            CollectionAssert.Contains((await _client.GetAvailableLocations(eip)).Select(l => l.Code), "CA");
        }

        [Test]
        public async Task GroupsPermissionsAndUsageReports()
        {
            var version = await _client.UploadPDF(_session, _pdf, null, "Usage");
            var reader = await _client.CreateUser(_session, new Reader { Username = "carol", Password = "pw" });
            // The name contains & and +, which have special meaning in URL query strings. The
            // lookup by name below only matches if the name reaches the server unchanged.
            var group = await _client.CreateGroup(_session, new Group { Name = "R&D + QA" });
            await _client.AddGroupMembers(_session, group.Id, new MembershipUpdate { AddedIds = { reader.Id } });
            // Permission is granted to the group's id through the ReaderId field. The reader can
            // unlock only through group membership.
            await _client.SetPermission(new Permission { ReaderId = group.Id, DocumentId = version.DocumentId }, _session);
            var unlock = await _client.UnlockUser(new Credentials { Login = "carol", Password = "pw" }, _session.AccountToken, version, "device", "", "127.0.0.1");
            var page = new Page { Index = 0, Size = 10 };
            // Read after exactly one unlock, so the single usage row must show one open.
            var usage = await _client.GetReaderDocumentUsageReport(reader.Id, ReportType.Document, page, null, _session);
            // Clears the document usage for this reader, after which the same report query returns
            // no rows.
            await _client.ClearDocumentUsage(_session, new ClearUsageReportRequest { UsageReportType = ReportType.Document, ReaderId = reader.Id });

            CollectionAssert.Contains((await _client.GetGroup(_session, "R&D + QA")).ReaderIds, reader.Id);
            Assert.AreEqual(ResultAction.UnlockDocument, unlock.Result);
            Assert.AreEqual(1, usage.Results.Single().OpenCount);
            CollectionAssert.IsEmpty((await _client.GetReaderDocumentUsageReport(reader.Id, ReportType.Document, page, null, _session)).Results);
        }
    }
}
