/*
 * Tests logging: LoggingInitializer installs a Common.Logging adapter when a logging.config exists
 * in a folder. Log lines carrying per-request properties are written through log4net and read back
 * with LogParser, across buffer boundaries. DiagCounter tallies per enum value and keeps recent
 * errors. The tests change the global logging adapter, the log4net root and HttpContext.Current
 * and restore them afterwards, hence NonParallelizable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using Brisalia.Commons.Config;
using Brisalia.Commons.Diagnostics;
using Brisalia.Commons.Web;
using Common.Logging;
using Common.Logging.Simple;
using log4net.Appender;
using log4net.Repository.Hierarchy;
using NUnit.Framework;

namespace Brisalia.Tests.Commons
{
    [TestFixture, NonParallelizable]
    public class DiagnosticsTests
    {
        private string _folder;

        [SetUp]
        public void SetUp()
        {
            _folder = Path.Combine(Path.GetTempPath(), "commons-logs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
        }

        [TearDown]
        public void TearDown()
        {
            Directory.Delete(_folder, true);
        }

        [Test]
        public void ConfiguresLoggingFromLoggingConfigFile()
        {
            var previous = LogManager.Adapter;
            try
            {
                // With no logging.config in the folder nothing is configured and false is
                // returned.
                Assert.IsFalse(LoggingInitializer.Configure<ConsoleOutLoggerFactoryAdapter>(_folder));
                File.WriteAllText(Path.Combine(_folder, "logging.config"), "<log4net/>");
                Assert.IsTrue(LoggingInitializer.Configure<ConsoleOutLoggerFactoryAdapter>(_folder));
                Assert.IsInstanceOf<ConsoleOutLoggerFactoryAdapter>(LogManager.Adapter);
            }
            finally
            {
                LogManager.Adapter = previous;
            }
        }

        [Test]
        public void WritesRequestLogLinesAndReadsThemBack()
        {
            var accountId = Guid.NewGuid();
            var hierarchy = (Hierarchy)log4net.LogManager.GetRepository();
            // Writes the layout LogParser reads: a timestamp with milliseconds, then the level,
            // request id and account id in brackets, then the message.
            var layout = new PatternLayout { ConversionPattern = "%date{yyyy-MM-dd HH:mm:ss,fff} [%level][%request{requestId}][%request{accountId}] %message%newline" };
            layout.ActivateOptions();
            // ImmediateFlush is off, so ForceBuffersFlush must run before the file is read.
            var appender = new RollingFileAppender { File = Path.Combine(_folder, "server-main.log"), Layout = layout, ImmediateFlush = false, AppendToFile = true };
            appender.ActivateOptions();
            hierarchy.Root.AddAppender(appender);
            hierarchy.Configured = true;
            var log = log4net.LogManager.GetLogger("commons-test");
            try
            {
                // A current HttpContext is set so RequestLoggingContext has a request to attach
                // properties to. The first warning is logged before any property is added.
                HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(new StringWriter()));
                log.Warn("outside request");
                RequestLoggingContext.AddProperty("requestId", "12 34");
                RequestLoggingContext.AddProperty("accountId", accountId.ToString());
                log.Info("info line");
                // A two-line message; the parser is expected to rejoin the lines with CRLF.
                log.Error("failed\nsecond line");

                var utils = new Log4NetUtils();
                utils.ForceBuffersFlush();
                Assert.AreEqual(_folder, utils.GetFolderPath());
                // Extra files in the folder: the "server" group still resolves, and "auth" has no
                // files, so it is absent from the group names.
                File.WriteAllText(Path.Combine(_folder, "other-1.log"), "");
                File.WriteAllText(Path.Combine(_folder, "server-web-main.log"), "");

                var loader = new LogFilesLoader(new SimpleLogLibraryUtils(_folder));
                CollectionAssert.AreEquivalent(new[] { "server" }, loader.GetGroupNames(new[] { "server", "auth" }));
                List<LogRecord> records;
                // FileShare.ReadWrite is needed because the appender still holds the log file
                // open.
                using (var stream = new FileStream(loader.GetFilePathFromGroup("server"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    records = LogParser.Parse(stream);
                    // Records come back newest first. The Info line is missing with default
                    // arguments, while passing LogLevel.Info and the account id below returns two
                    // records.
                    Assert.AreEqual(new[] { "failed\r\nsecond line", "outside request" }, records.Select(r => r.Message).ToArray());
                    Assert.AreEqual(LogLevel.Error, records[0].Level);
                    Assert.AreEqual(accountId, records[0].AccountId);
                    // The request id was logged as "12 34"; the test expects 34.
                    Assert.AreEqual(34, records[0].RequestId);
                    // The line logged before any request property was set has no account id.
                    Assert.IsNull(records[1].AccountId);
                    Assert.AreEqual(2, LogParser.Parse(stream, accountId, LogLevel.Info).Count);
                    Assert.AreEqual(1, LogParser.Parse(stream, maxLogsCount: 1).Count);
                }
            }
            finally
            {
                HttpContext.Current = null;
                hierarchy.Root.RemoveAppender(appender);
                appender.Close();
            }
        }

        [Test]
        public void ParsesLongFilesAcrossBufferBoundaries()
        {
            // 400 lines of different lengths, so reading crosses the parser's internal buffers.
            // The millisecond field i % 1000 keeps every timestamp distinct.
            var lines = Enumerable.Range(0, 400).Select(i => $"2024-01-02 03:04:05,{i % 1000:000} [WARN][(null)][(null)] message {i} " + new string('x', i % 50)).ToArray();
            var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(string.Join("\r\n", lines) + "\r\n"));

            var records = LogParser.Parse(stream, maxLogsCount: 1000);

            Assert.AreEqual(400, records.Count);
            Assert.AreEqual("message 399 " + new string('x', 399 % 50), records[0].Message);
            Assert.AreEqual("message 0 ", records[399].Message);
        }

        private enum Counted
        {
            Requests,
            Failures,
            /// <summary>
            /// Never touched, so it is printed as "Not Set".
            /// </summary>
            Unused
        }

        [Test]
        public void CountsPerEnumValueKeepingLastErrors()
        {
            string printed = null;
            using (var counter = new DiagCounter<Counted>())
            {
                counter.AddCounter(Counted.Requests);
                counter.AddCounter(Counted.Requests, 2);
                counter.SetCounter(Counted.Failures, 7);
                counter.SetCounterMessage(Counted.Failures, "disk");
                for (var i = 0; i < 7; i++)
                {
                    counter.AddError("error " + i);
                }
                // PrintCounters hands the counts and the kept errors to the callback.
                // FormatCounters pads the names and prints each count as seven zero-padded digits,
                // followed by its message.
                counter.PrintCounters((counters, errors) => printed = DiagCounter<Counted>.FormatCounters(counters, errors));
            }

            StringAssert.Contains("Requests : 0000003 ", printed);
            StringAssert.Contains(" - disk\n", printed);
            StringAssert.Contains("Unused   : 0000000 - Not Set", printed);
            // Only the last five of the seven errors are kept, errors 2 to 6, so "error 1" is
            // absent.
            StringAssert.Contains("Last 5 errors:", printed);
            StringAssert.Contains(" - error 6", printed);
            StringAssert.DoesNotContain("error 1", printed);
        }
    }
}
