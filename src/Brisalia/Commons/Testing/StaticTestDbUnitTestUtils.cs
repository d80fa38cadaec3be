using System;
using System.Data.SqlClient;
using System.Threading;
using Brisalia.Commons.Database;
using NUnit.Framework;

namespace Brisalia.Commons.Testing
{
    /// <summary>
    /// Provides support for unit testing against a staticly named database (cannot be created / destroyed ad-hoc).
    /// Each test is separated by a unique number that is incremented using <see cref="Interlocked"/> and can be
    /// retrieved through <see cref="StaticTestDbUnitTestUtils.GetNextUniqueRunId"/>.
    /// </summary>
    public static class StaticTestDbUnitTestUtils
    {
        /// <summary>
        /// Shared by every caller in the process and changed only through Interlocked.
        /// </summary>
        private static long _runOrder;

        /// <summary>
        /// Retrieves a unique id for the next test.
        /// </summary>
        public static string GetNextUniqueRunId()
        {
            // "s" gives a sortable local time with its colons removed, followed by the counter, as
            // in yyyy-MM-ddTHHmmss_3. The counter restarts at zero in each process, so ids are
            // unique only within one process.
            return DateTime.Now.ToString("s").Replace(":", "") + "_" + Interlocked.Increment(ref _runOrder);
        }

        /// <summary>
        /// Attemtps to retrieving the catalog name from the environment variable, filling
        /// a default value if not found.
        /// </summary>
        public static string TryGetCatalogNameFromEnvironmentVariable(string variable, string defaultCatalog)
        {
            var name = Environment.GetEnvironmentVariable(variable);
            // An empty variable counts as unset.
            if (!string.IsNullOrEmpty(name)) return name;

            return defaultCatalog;
        }

        /// <summary>
        /// Gets the instance name from the environment variable, filling a default value if not found.
        /// </summary>
        public static string GetInstanceNameFromEnvironmentVariable()
        {
            // Any failure reading the variable falls back to the default instance.
            try
            {
                var name = Environment.GetEnvironmentVariable("SQL_INSTANCE_NAME");
                if (!string.IsNullOrEmpty(name)) return name;
            }
            catch
            {
            }

            return ".\\sqlexpress";
        }

        public static string EnsureDb<ProductInitializerT>(string catalog, string instanceName)
            where ProductInitializerT : ProductInitializer, new()
        {
            // The database is created only if missing, so data from earlier runs survives and
            // tests must keep apart through run ids.
            using (var conn = MasterConnection(instanceName))
            {
                RunSql(conn,
                    "IF NOT EXISTS(select * from sys.databases where name='" + catalog?.Replace("'", "''") +
                    "') CREATE DATABASE [" + catalog?.Replace("]", "]]") + "]");
            }

            var dbConnString = "Server=" + instanceName + ";initial catalog=" + catalog + ";Integrated Security=True;";
            var props = new TestInteractivePropertiesProvider
            {
                PropertiesProvider = new TestPropertiesProvider {ConnectionString = dbConnString}
            };
            ProductInitializerT product = new ProductInitializerT();

            // Initialize and upgrade run on every call, including against a database that already
            // existed.
            product.FreshInitialize(props, "DBConnectionString");
            product.Upgrade(props, "DBConnectionString");

            return dbConnString;
        }

        private static void RunSql(SqlConnection connection, string sql)
        {
            var cmd = connection.CreateCommand();
            cmd.CommandText = sql;
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// On success the caller owns the open connection and must dispose it. If Open fails, the
        /// connection is disposed here before the exception is rethrown.
        /// </summary>
        private static SqlConnection MasterConnection(string instanceName)
        {
            var conn =
                new SqlConnection("Server=" + instanceName + "; Integrated Security=True;database=master;");
            try
            {
                conn.Open();
                return conn;
            }
            catch
            {
                conn.Dispose();
                throw;
            }
        }
    }
}
