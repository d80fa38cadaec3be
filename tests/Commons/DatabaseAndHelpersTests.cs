/*
 * Tests the deadlock retry guard, SQL INSERT text building and a set of small helpers:
 * multi-dimensional array iteration, case-insensitive replace, cache removal by key prefix and
 * suffix, validators, colour and Guid parsing, paths, run mode, UTF-8 round trip and file change
 * watching. SqlException has no public constructor, so SqlError builds one by reflection. The
 * guard can then be tested with chosen SQL error numbers.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Caching;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Brisalia.Commons.ArrayExtensions;
using Brisalia.Commons.Config;
using Brisalia.Commons.Database;
using Brisalia.Commons.Extensions;
using Brisalia.Commons.NetStandard2;
using Brisalia.Commons.NetStandard2.IO;
using Brisalia.Commons.Sql;
using Brisalia.Commons.StringExtensions;
using Brisalia.Commons.Utils;
using Brisalia.Commons.Validation;
using NUnit.Framework;

namespace Brisalia.Tests.Commons
{
    [TestFixture]
    public class DatabaseAndHelpersTests
    {
        /// <summary>
        /// Creates an uninitialized SqlError and SqlException and sets only the private
        /// error-number and error-collection fields. Each field is looked up under
        /// "number"/"errors" or "_number"/"_errors", whichever the loaded SqlClient has. All other
        /// fields stay at their defaults.
        /// </summary>
        private static SqlException SqlError(int number)
        {
            var errors = (SqlErrorCollection)Activator.CreateInstance(typeof(SqlErrorCollection), true);
            var error = (SqlError)FormatterServices.GetUninitializedObject(typeof(SqlError));
            typeof(SqlError).GetField(typeof(SqlError).GetField("number", BindingFlags.Instance | BindingFlags.NonPublic) != null ? "number" : "_number",
                BindingFlags.Instance | BindingFlags.NonPublic).SetValue(error, number);
            typeof(SqlErrorCollection).GetMethod("Add", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(errors, new object[] { error });
            var exception = (SqlException)FormatterServices.GetUninitializedObject(typeof(SqlException));
            typeof(SqlException).GetField(typeof(SqlException).GetField("errors", BindingFlags.Instance | BindingFlags.NonPublic) != null ? "errors" : "_errors",
                BindingFlags.Instance | BindingFlags.NonPublic).SetValue(exception, errors);
            return exception;
        }

        [Test]
        public async Task RetriesTransactionOnDeadlockOnly()
        {
            var calls = 0;
            // The SqlException is wrapped as an inner exception, and the guard still retries; the
            // third call succeeds.
            TransactionGuard.RunGuardedTransaction("sync", () => { if (++calls < 3) throw new InvalidOperationException("wrapped", SqlError(1205)); });
            Assert.AreEqual(3, calls);

            calls = 0;
            // A non-SQL exception is rethrown after a single call.
            Assert.Throws<InvalidOperationException>(() => TransactionGuard.RunGuardedTransaction("other", () => { calls++; throw new InvalidOperationException("no sql"); }));
            Assert.AreEqual(1, calls);
            // Error number 547 is not retried and is rethrown straight away.
            Assert.Throws<SqlException>(() => TransactionGuard.RunGuardedTransaction("not deadlock", () => throw SqlError(547)));
            // A failure that never stops ends with the SqlException rethrown once maxRetries is
            // used up.
            Assert.Throws<SqlException>(() => TransactionGuard.RunGuardedTransaction("always", () => throw SqlError(1205), maxRetries: 2));

            calls = 0;
            // In the async form the SqlException arrives inside an AggregateException and is still
            // recognised. Error 3960 is retried too.
            await TransactionGuard.RunGuardedTransactionAsync("async", async () => { await Task.Yield(); if (++calls < 2) throw new AggregateException(SqlError(3960)); });
            Assert.AreEqual(2, calls);

            calls = 0;
            Assert.AreEqual(7, await TransactionGuard.RunGuardedTransactionWithResultAsync("result", async () => { await Task.Yield(); if (++calls < 2) throw SqlError(1205); return 7; }));
            // The delegate throws before returning any task, and the failure still comes out of
            // the returned task after the retries.
            Assert.ThrowsAsync<SqlException>(() => TransactionGuard.RunGuardedTransactionWithResultAsync<int>("result", () => throw SqlError(1205), maxRetries: 2));
        }

        [Test]
        public void BuildsBulkInsertText()
        {
            // 901 rows give two statements joined by ";\n": the first holds rows 0 to 899 and the
            // second only row 900. So a statement holds at most 900 rows.
            var sql = SqlGenerator.CreateInsert("INSERT INTO t (a) VALUES", Enumerable.Range(0, 901), (i, sb) => sb.Append(i));
            var statements = sql.Split(new[] { ";\n" }, StringSplitOptions.None);
            Assert.AreEqual(2, statements.Length);
            StringAssert.StartsWith("INSERT INTO t (a) VALUES (0),(1),", statements[0]);
            Assert.AreEqual("INSERT INTO t (a) VALUES (900);", statements[1]);
            // No rows gives an empty string, not a bare INSERT prefix.
            Assert.AreEqual("", SqlGenerator.CreateInsert<int>("INSERT", new int[0], (i, sb) => sb.Append(i)));
            // Strings are quoted with apostrophes doubled, null becomes an empty quoted string,
            // and a single statement has no trailing semicolon.
            Assert.AreEqual("INSERT INTO t (s) VALUES ('it''s'),('')", SqlGenerator.CreateSingleValueInsert("INSERT INTO t (s) VALUES", new object[] { "it's", null }));
        }

        private class Provider : IPropertiesProvider
        {
            /// <summary>
            /// The value returned for "watchdog"; null when left unset.
            /// </summary>
            public string Watchdog;
            public string GetProperty(string key) => key == "watchdog" ? Watchdog : null;
            public IEnumerable<string> Keys => new[] { "watchdog" };
        }

        [Test]
        public void SmallHelpersDoWhatTheirNamesSay()
        {
            var visited = new List<string>();
            // Every position of a 2x3 array is visited once. AreEquivalent is used, so the order
            // is not checked.
            new int[2, 3].ForEach((array, position) => visited.Add(string.Join(",", position)));
            CollectionAssert.AreEquivalent(new[] { "0,0", "1,0", "0,1", "1,1", "0,2", "1,2" }, visited);

            // "$1" is inserted literally rather than as a regex group, and both "X" and "x" match.
            Assert.AreEqual("a $1 b $1", "a X b x".ReplaceCaseInsensitive("x", "$1"));

            var cache = new MemoryCache("commons-test");
            foreach (var key in new[] { "user.1", "user.2", "doc.1" })
            {
                // An absolute expiry of DateTimeOffset.MaxValue keeps the entries from expiring
                // during the test.
                cache.Add(key, key, DateTimeOffset.MaxValue);
            }
            cache.RemoveStartingWith("user.");
            Assert.AreEqual(new[] { "doc.1" }, cache.Select(c => c.Key).ToArray());
            cache.RemoveEndingWith(".1");
            Assert.AreEqual(0, cache.GetCount());

            Assert.IsTrue(Validators.IsValidEmail("ann@example.com"));
            Assert.IsFalse(Validators.IsValidEmail("ann@example"));
            Assert.IsFalse(Validators.IsValidEmail(null));
            Assert.IsTrue(Validators.IsOnlyNumbers("0123"));
            Assert.IsFalse(Validators.IsOnlyNumbers("12a"));
            // The empty string counts as only numbers.
            Assert.IsTrue(Validators.IsOnlyNumbers(""));
            Assert.AreEqual("#ff0000", ColorUtils.EnsureHexColorFormat("ff0000"));
            Assert.AreEqual("#ff0000", ColorUtils.EnsureHexColorFormat("#ff0000"));
            Assert.IsNull(NullableGuidParser.Parse("not a guid"));
            // Guid.Empty parses to Guid.Empty, not to null.
            Assert.AreEqual(Guid.Empty, NullableGuidParser.Parse(Guid.Empty.ToString()));
            Assert.AreEqual(Path.Combine("/base", "x.txt"), new BasePathProvider("/base").GetAbsolutePath("x.txt"));
            // The relative path is resolved against the folder of the assembly it is called on.
            Assert.AreEqual(Path.Combine(Path.GetDirectoryName(typeof(SqlGenerator).Assembly.Location), "x"), typeof(SqlGenerator).Assembly.MakeRelativePath("x"));
            Assert.AreEqual(RunMode.Watchdog, AppRunMode.Get(new Provider { Watchdog = "true" }));
            Assert.AreNotEqual(RunMode.Watchdog, AppRunMode.Get(new Provider()));
            Assert.AreEqual("żółw", "żółw".ToUtf8Bytes().FromUtf8Bytes());

            var file = Path.GetTempFileName();
            try
            {
                var watcher = new FileWatcher(file);
                // Right after construction the file counts as unchanged. Moving the write time
                // makes the next check true once, then false again, since the watcher keeps the
                // latest time it saw.
                Assert.IsFalse(watcher.HasChanged());
                File.SetLastWriteTimeUtc(file, DateTime.UtcNow.AddMinutes(1));
                Assert.IsTrue(watcher.HasChanged());
                Assert.IsFalse(watcher.HasChanged());
            }
            finally
            {
                File.Delete(file);
            }
            // Constructing a watcher for a file that no longer exists throws ArgumentException.
            Assert.Throws<ArgumentException>(() => new FileWatcher(file));
        }
    }
}
