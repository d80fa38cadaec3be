/*
 * Provides a base NUnit fixture that gives each test instance its own run identifiers and a
 * connection string to a per-product test database. The constructor runs under a static lock: it
 * takes a unique run id, parses its sequential number, draws a random GUID, resolves the catalog
 * name, ensures the database exists and, if asked, registers the connection string globally.
 * OneTimeTearDown removes that global entry afterwards. GetRunIdBasedPartiallyRandomizedGuid and
 * HasContextId share one byte layout: bytes 0-3 hold SequentialRunId, 8-11 the type, 12-15 an
 * optional sequence, and the remaining bytes come from RandomRunId.
 */
using NUnit.Framework;
using Brisalia.Commons.Database;
using System;
using Brisalia.Commons.Testing;

namespace Brisalia.Commons.Testing
{
    [TestFixtureAttribute, FixtureLifeCycle(LifeCycle.InstancePerTestCase)]
    public abstract class DbUnitTest<ProductInitializerT> where ProductInitializerT : ProductInitializer, new()
    {
        /// <summary>
        /// The field is static in a generic class, so each closed type (each ProductInitializerT)
        /// gets its own lock, shared by its constructors and teardown.
        /// </summary>
        private static readonly object _lock = new object();
        protected readonly string UniqueRunId;
        protected readonly string ConnectionString;

        /// <summary>
        /// The result is stable for the same instance, type and sequence. Without lastSequence,
        /// bytes 12-15 keep their RandomRunId values.
        /// </summary>
        public Guid GetRunIdBasedPartiallyRandomizedGuid(int type, int? lastSequence = null)
        {
            var daytimeRandomid = RandomRunId.ToByteArray();

            // First 4 byte center the id around the test run
            WriteIntAt(daytimeRandomid, 0, SequentialRunId);
            // Bytes 8 to 11 categorize the id in the test run
            WriteIntAt(daytimeRandomid, 8, type);

            if (lastSequence != null)
            {
                // last 4 bytes can be anythings
                WriteIntAt(daytimeRandomid, 12, lastSequence.Value);
            }

            return new Guid(daytimeRandomid);
        }

        public bool HasContextId(Guid id)
        {
            var testRunStart = id.ToByteArray();
            // The reference is built with type 0 and sequence 0, but only bytes 0-7 are compared:
            // SequentialRunId plus RandomRunId bytes 4-7. Any GUID this instance produced matches
            // whatever its type or sequence was.
            var prefix = this.GetRunIdBasedPartiallyRandomizedGuid(0, 0).ToByteArray();
            for (int i = 0; i < 8; i++)
            {
                if (testRunStart[i] != prefix[i])
                {
                    return false;
                }
            }

            return true;

        }

        /// <summary>
        /// This overwrites four bytes at position in the machine's byte order, so position must be
        /// at most 12 for a 16-byte array.
        /// </summary>
        private static void WriteIntAt(byte[] value, int position, int intVal)
        {
            byte[] intBytes = BitConverter.GetBytes(intVal);
            Array.Copy(intBytes, 0, value, position, intBytes.Length);
        }

        protected readonly int SequentialRunId;

        // Provides unique guid for a single test run
        protected readonly Guid RandomRunId;

        public DbUnitTest(bool addConnectionStringToGlobal = true)
        {
            lock (_lock)
            {
                var project = GetProject();

                UniqueRunId = StaticTestDbUnitTestUtils.GetNextUniqueRunId();
                // The run id must contain '_' followed by an integer, or this throws. For example,
                // a value of the form "prefix_42" yields 42.
                SequentialRunId = int.Parse(UniqueRunId.Split('_')[1]);
                RandomRunId = Guid.NewGuid();

                // For project "AUTH" this reads SQL_AUTH_TEST_CATALOG and falls back to the
                // default catalog name derived from the namespace.
                var catalogName = StaticTestDbUnitTestUtils.TryGetCatalogNameFromEnvironmentVariable("SQL_" + project + "_TEST_CATALOG",
                    GetDefaultCatalogName());

                ConnectionString = StaticTestDbUnitTestUtils.EnsureDb<ProductInitializerT>(catalogName,
                    StaticTestDbUnitTestUtils.GetInstanceNameFromEnvironmentVariable());

                if (addConnectionStringToGlobal)
                {
                    try
                    {
                        DbManipulation.AddConnectionStringToGlobalConfiguration(ConnectionString, "DBConnectionString",
                            "System.Data.SqlClient");
                    }
                    catch
                    {
                        // do nothing. Race conditions between two simultaneous geenrators test runs
                    }
                }
            }
        }

        /// <summary>
        /// Runs once after all tests of the fixture and removes the same key the constructor may
        /// have added, taking the same lock.
        /// </summary>
        [OneTimeTearDown]
        public static void OneTimeTearDown()
        {
            lock (_lock)
            {
                DbManipulation.RemoveConnectionStringToGlobalConfiguration("DBConnectionString");
            }
        }

        private string GetDefaultCatalogName()
        {
            // Takes the second namespace segment, so "X.Auth.Tests" gives "Auth". A namespace with
            // fewer than two segments throws.
            return typeof(ProductInitializerT).Namespace.Split('.')[1].Replace(".", "_");
        }

        /// <summary>
        /// Maps the same namespace segment to the project tag used in the environment variable
        /// name: Auth→AUTH, ppdf→SERVER, WebViewer→WV, otherwise the segment in upper case.
        /// </summary>
        private static string GetProject()
        {
            var module = typeof(ProductInitializerT).Namespace.Split('.')[1];
            if (String.Equals(module, "Auth", StringComparison.InvariantCultureIgnoreCase))
                return "AUTH";

            if (String.Equals(module, "ppdf", StringComparison.InvariantCultureIgnoreCase))
                return "SERVER";

            if (String.Equals(module, "WebViewer", StringComparison.InvariantCultureIgnoreCase))
                return "WV";

            return module.ToUpperInvariant();
        }
    }
}
