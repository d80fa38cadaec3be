using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using Brisalia.Stubs.PpdfServer;
using NUnit.Framework;

namespace Brisalia.Tests.AsyncReprocessor
{
    /// <summary>
    /// Every Run deletes and then reads the one Logs folder in the shared test directory, so two
    /// tests running at once would see each other's log files.
    /// </summary>
    [NonParallelizable]
    public class AsyncReprocessorTests
    {
        /// <summary>
        /// One id serves the whole fixture: the program gets it as document.setting.id, and every
        /// request must carry it as the policy for "std".
        /// </summary>
        private static readonly Guid DocumentSettingId = Guid.NewGuid();
        private PpdfServer _server;
        private string _appPath;

        [SetUp]
        public void StartServer()
        {
            var port = Http.HttpTests.FreePort();
            _server = new PpdfServer(port, new[] { "operator:s3cret" }) { Log = null };
            _server.Start();
            _appPath = Path.Combine(Path.GetTempPath(), "asyncReprocessor-" + Guid.NewGuid());
            Directory.CreateDirectory(Path.Combine(_appPath, "config"));
            File.WriteAllText(Path.Combine(_appPath, "config", "env.properties"), "ppdf.base.url=" + _server.BaseUri + "\nppdf.connection.string=\n");
        }

        [TearDown]
        public void StopServer()
        {
            _server.Dispose();
            Directory.Delete(_appPath, true);
        }

        [Test]
        public void ReprocessesEachFolderAndVersion()
        {
            Guid[] folders = { Guid.NewGuid(), Guid.NewGuid() }, versions = { Guid.NewGuid(), Guid.NewGuid() };

            // Folders are joined with a bare comma and versions with a comma and a space, so the
            // run has to accept both spellings of a list.
            var (exitCode, log) = Run("s3cret", string.Join(",", folders), string.Join(", ", versions));

            Assert.AreEqual(0, exitCode, log);
            var requests = _server.ReprocessRequests;
            // Expects four requests, folders first in the given order and then versions: FolderId
            // reads [f1, f2, null, null] and VersionId reads [null, null, v1, v2].
            CollectionAssert.AreEqual(folders.Select(f => (Guid?)f).Concat(new Guid?[] { null, null }), requests.Select(r => (Guid?)r["FolderId"]));
            CollectionAssert.AreEqual(new Guid?[] { null, null }.Concat(versions.Select(v => (Guid?)v)), requests.Select(r => (Guid?)r["VersionId"]));
            Assert.IsTrue(requests.All(r => r["RestritProcessingForContentType"].ToString(Newtonsoft.Json.Formatting.None) == "[\"std\"]"));
            Assert.IsTrue(requests.All(r => (Guid)r["SetPoliciesForContentType"]["std"] == DocumentSettingId));
            foreach (var target in folders.Select(f => "folder " + f).Concat(versions.Select(v => "version " + v)))
            {
                StringAssert.Contains($"Reprocess {target}: Requested", log);
            }
        }

        [Test]
        public void ReadsVersionIdsFromTheFileThatVersionIdsNames()
        {
            Guid[] versions = { Guid.NewGuid(), Guid.NewGuid() };
            var file = Path.Combine(_appPath, "versions.txt");
            File.WriteAllLines(file, versions.Select(v => v.ToString()));

            // folder.ids is empty, so every request comes from the file, one per line, in file
            // order.
            var (exitCode, log) = Run("s3cret", "", file);

            Assert.AreEqual(0, exitCode, log);
            CollectionAssert.AreEqual(versions, _server.ReprocessRequests.Select(r => (Guid)r["VersionId"]));
        }

        [TestCase("wrong", "", "Error: Invalid username or password")]
        [TestCase("s3cret", "not-a-guid", "Error: version.ids value of not-a-guid contains neither valid GUIDs nor a valid source file path.")]
        public void StopsWithTheErrorThatEndedTheRun(string password, string versionIds, string error)
        {
            // A valid folder id is passed as well, yet no request may reach the server, so both
            // the login failure and the version.ids check must end the run before anything is
            // reprocessed.
            var (exitCode, log) = Run(password, Guid.NewGuid().ToString(), versionIds);

            Assert.AreEqual(1, exitCode);
            StringAssert.Contains(error, log);
            Assert.IsEmpty(_server.ReprocessRequests);
        }

        private (int, string) Run(string password, string folderIds, string versionIds)
        {
            var settings = new Dictionary<string, string>
            {
                ["username"] = "operator", ["password"] = password, ["app.path"] = _appPath,
                ["folder.ids"] = folderIds, ["version.ids"] = versionIds,
                ["reprocess.documents"] = "true", ["document.setting.id"] = DocumentSettingId.ToString()
            };
            var configFile = Path.Combine(_appPath, "asyncReprocessor.exe.config");
            // SecurityElement.Escape turns characters such as &, < and quotes into XML entities,
            // so a value cannot break the attribute it sits in.
            File.WriteAllText(configFile, "<configuration><appSettings>" +
                string.Concat(settings.Select(s => $"<add key=\"{s.Key}\" value=\"{SecurityElement.Escape(s.Value)}\" />")) +
                "</appSettings></configuration>");
            var directory = TestContext.CurrentContext.TestDirectory;
            // The folder is cleared first so that, after the run, Single finds only this run's log
            // and throws if there is none or more than one.
            var logs = Path.Combine(directory, "Logs");
            if (Directory.Exists(logs))
            {
                Directory.Delete(logs, true);
            }
            // The domain gets the test directory as its base and the written file as its
            // configuration file, which is where the program's appSettings come from;
            // ExecuteAssembly returns the exit code of the program's entry point.
            var domain = AppDomain.CreateDomain("asyncReprocessor", null,
                new AppDomainSetup { ApplicationBase = directory, ConfigurationFile = configFile });
            try
            {
                var exitCode = domain.ExecuteAssembly(Path.Combine(directory, "asyncReprocessor.exe"));
                return (exitCode, File.ReadAllText(Directory.GetFiles(logs, "*.log").Single()));
            }
            finally
            {
                // Unloading in finally frees the domain even when the run or the log read throws.
                AppDomain.Unload(domain);
            }
        }
    }
}
