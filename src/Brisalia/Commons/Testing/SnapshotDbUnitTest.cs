/*
 * Shares one initialized database per fixture class and restores it from a snapshot before each
 * test. OneTimeSetUp names Catalog and Snapshot. EnsureDb then recreates the database, runs the
 * initializer and takes the snapshot. SetUp reverts the database to that snapshot, and
 * OneTimeTearDown drops the snapshot and then the database. Each SQL step opens a new master
 * connection.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using Brisalia.Commons.Database;
using NUnit.Framework;

namespace Brisalia.Commons.Testing
{
    [TestFixture, Obsolete]
    public abstract class SnapshotDbUnitTest<ProductInitializerT> where ProductInitializerT : ProductInitializer, new()
    {
        public string ConnectionString { get; set; }
        public string Catalog { get; set; }
        public string Snapshot { get; set; }

        /// <summary>
        /// Reads SQL_INSTANCE_NAME and falls back to the local SQL Express instance when the
        /// variable is unset, empty or unreadable.
        /// </summary>
        public static string InstanceName
        {
            get
            {
                try
                {
                    string name = Environment.GetEnvironmentVariable("SQL_INSTANCE_NAME");
                    if (!string.IsNullOrEmpty(name)) return name;
                }
                catch
                {
                }

                return ".\\sqlexpress";
            }
        }

        public string EnsureDb()
        {
            using (SqlConnection conn = MasterConnection())
            {
                RunSql(conn,
                    "IF EXISTS(select * from sys.databases where name='" + EscapeLiteral(Catalog) +
                    "') BEGIN ALTER DATABASE [" + EscapeIdentifier(Catalog) +
                    "] SET SINGLE_USER WITH ROLLBACK IMMEDIATE;DROP DATABASE [" + EscapeIdentifier(Catalog) +
                    "] END");
                RunSql(conn,
                    "CREATE DATABASE [" + EscapeIdentifier(Catalog) + "]");
            }

            var dbConnString = "Server=" + InstanceName + ";initial catalog=" + Catalog + ";Integrated Security=True;";
            var props = new TestInteractivePropertiesProvider
            {
                PropertiesProvider = new TestPropertiesProvider {ConnectionString = dbConnString}
            };
            ProductInitializerT product = new ProductInitializerT();

            product.FreshInitialize(props, "DBConnectionString");
            product.Upgrade(props, "DBConnectionString");

            using (SqlConnection conn = MasterConnection())
            {
                // The snapshot's NAME must be the source's logical data file name. That name is
                // the database name, because the database was created without file options. The
                // snapshot's file goes under C:\temp.
                RunSql(conn, "CREATE DATABASE [" + EscapeIdentifier(Snapshot) + "] ON (NAME=[" + EscapeIdentifier(Catalog) + "], FILENAME = '" +
                             EscapeLiteral(Path.Combine("C:\\temp", Snapshot + ".ss")) +
                             "') AS SNAPSHOT OF [" + EscapeIdentifier(Catalog) + "]");
            }


            return dbConnString;
        }

        public void DeleteDatabase(string name)
        {
            using (SqlConnection conn = MasterConnection())
            {
                RunSql(conn, "ALTER DATABASE [" + EscapeIdentifier(name) + "] SET SINGLE_USER WITH ROLLBACK IMMEDIATE;DROP DATABASE [" + EscapeIdentifier(name) + "]");
            }
        }

        public void DeleteSnapshot(string name)
        {
            using (SqlConnection conn = MasterConnection())
            {
                RunSql(conn, "DROP DATABASE [" + EscapeIdentifier(name) + "]");
            }
        }

        protected static void RunSql(SqlConnection connection, string sql)
        {
            var cmd = connection.CreateCommand();
            cmd.CommandText = sql;
            cmd.ExecuteNonQuery();
        }

        [OneTimeSetUp]
        public void SetUpDb()
        {
            var ids = Guid.NewGuid().ToString().Split('-');
            // GetType gives the concrete fixture class, so each derived class gets its own
            // database. The name joins a timestamp, the last 12 hex digits of a Guid and that
            // class name.
            Catalog = DateTime.Now.ToString("yyyyMMddHHmmss") + "_" + ids[ids.Length - 1] + "_" +
                      GetType().Name;
            Snapshot = Catalog + "_snapshot";
            // Catalog and Snapshot must be set first, because EnsureDb reads both.
            ConnectionString = EnsureDb();
            DbManipulation.AddConnectionStringToGlobalConfiguration(ConnectionString, "DBConnectionString"
                , "System.Data.SqlClient");
        }

        [OneTimeTearDown]
        public void TearDownDb()
        {
            DbManipulation.RemoveConnectionStringToGlobalConfiguration("DBConnectionString");
            // The snapshot is dropped first because SQL Server will not drop a database that still
            // has snapshots.
            DeleteSnapshot(Snapshot);
            DeleteDatabase(Catalog);
        }

        [SetUp]
        public void SetUp()
        {
            using (SqlConnection conn = MasterConnection())
            {
                // Taking the database offline and back online with rollback immediate ends every
                // session, since restoring from a snapshot needs exclusive access. Each test
                // therefore starts from the state right after initialization.
                RunSql(conn, "ALTER DATABASE [" + EscapeIdentifier(Catalog) + @"] SET OFFLINE WITH ROLLBACK IMMEDIATE;
            ALTER DATABASE [" + EscapeIdentifier(Catalog) + @"] SET ONLINE WITH ROLLBACK IMMEDIATE;
            RESTORE DATABASE  [" + EscapeIdentifier(Catalog) +"] FROM DATABASE_SNAPSHOT ='" + EscapeLiteral(Snapshot) + "';");
            }
        }

        /// <summary>
        /// Returns an opened connection. If Open fails, the connection is disposed and the error
        /// rethrown, so callers' using blocks only ever receive open connections. Because it is
        /// virtual, a subclass can override it.
        /// </summary>
        protected virtual SqlConnection MasterConnection()
        {
            var conn =
                new SqlConnection("Server=" + InstanceName + "; Integrated Security=True;database=master;");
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

        private static string EscapeIdentifier(string name) => name?.Replace("]", "]]");

        private static string EscapeLiteral(string value) => value?.Replace("'", "''");
    }
}
