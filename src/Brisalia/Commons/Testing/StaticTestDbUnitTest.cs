/*
 * Base class for NUnit fixtures that run against a real SQL Server test database. Before the
 * fixture runs, SetUpDb creates the catalog through the master database if it is missing. It then
 * runs the product initializer's fresh initialization and upgrade, and registers the resulting
 * connection string globally as "DBConnectionString". TearDownDb only removes that registration,
 * so the database stays in place. It is dropped only if DeleteDatabase is called. Server and
 * catalog names come from environment variables, or from fallbacks when those are not set.
 */
using NUnit.Framework;
using System;
using System.Data.SqlClient;
using Brisalia.Commons.Database;

namespace Brisalia.Commons.Testing
{
    [TestFixture]
    public abstract class StaticTestDbUnitTest<ProductInitializerT> where ProductInitializerT : ProductInitializer, new()
    {
        public string ConnectionString { get; set; }
        public virtual string Catalog
        {
            get
            {
                var fromenv = TryGetCatalogNameFromEnvironmentVariable();
                if (fromenv != null) { return fromenv; }
                // Without the variable, the derived fixture's namespace becomes the catalog, so
                // "Brisalia.Orders.Tests" becomes "Brisalia_Orders_Tests".
                return string.Join("_", GetType().Namespace.Split('.'));
            }
        }

        protected virtual string TryGetCatalogNameFromEnvironmentVariable()
        {
            string fromenv = Environment.GetEnvironmentVariable("SQL_TEST_CATALOG");
            if (!string.IsNullOrEmpty(fromenv))
            {
                return fromenv;
            }
            return null;
        }

        public string Snapshot { get; set; }
        public static string InstanceName
        {
            get
            {
                try
                {
                    string fromenv = Environment.GetEnvironmentVariable("SQL_INSTANCE_NAME");
                    if (!string.IsNullOrEmpty(fromenv))
                    {
                        return fromenv;
                    }
                }
                catch { }
                // If the variable is unset, empty or cannot be read, the local SQL Express
                // instance is used.
                return @".\sqlexpress";
            }
        }
        public string EnsureDb()
        {
            using (var con = this.MasterConnection())
            {
                // The name is escaped twice: once as a string literal for the lookup and once as a
                // bracketed identifier for CREATE DATABASE.
                RunSql(con, $"IF NOT EXISTS(select * from sys.databases where name='{EscapeLiteral(Catalog)}') CREATE DATABASE [{EscapeIdentifier(Catalog)}]");
            }

            string combined = $"Server={InstanceName};initial catalog={Catalog};Integrated Security=True;";
            var prov = new TestInteractivePropertiesProvider
            {
                PropertiesProvider = new TestPropertiesProvider { ConnectionString = combined }
            };
            var productinit = new ProductInitializerT();
            // The fresh initialization runs before the upgrade, and both read the connection
            // string through the same provider.
            productinit.FreshInitialize(prov, "DBConnectionString");
            productinit.Upgrade(prov, "DBConnectionString");
            return combined;
        }

        public void DeleteDatabase(string name)
        {
            using (var con = MasterConnection())
            {
                // SINGLE_USER WITH ROLLBACK IMMEDIATE rolls back and closes other sessions first,
                // because DROP DATABASE fails while the database is in use.
                RunSql(con, $"ALTER DATABASE [{EscapeIdentifier(name)}] SET SINGLE_USER WITH ROLLBACK IMMEDIATE;DROP DATABASE [{EscapeIdentifier(name)}]");
            }
        }

        public void DeleteSnapshot(string name)
        {
            using (var con = MasterConnection())
            {
                RunSql(con, $"DROP DATABASE [{EscapeIdentifier(name)}]");
            }
        }

        private static string EscapeIdentifier(string name)
        {
            // A closing bracket is doubled so that it stays inside the [...] quoting, for example
            // "a]b" becomes "a]]b". A null name becomes an empty string.
            return (name ?? string.Empty).Replace("]", "]]");
        }

        private static string EscapeLiteral(string value)
        {
            // A single quote is doubled inside a '...' literal, for example "o'k" becomes "o''k".
            return (value ?? string.Empty).Replace("'", "''");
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
            ConnectionString = EnsureDb();
            DbManipulation.AddConnectionStringToGlobalConfiguration(ConnectionString, "DBConnectionString", "System.Data.SqlClient");
        }

        [OneTimeTearDown]
        public void TearDownDb()
        {
            DbManipulation.RemoveConnectionStringToGlobalConfiguration("DBConnectionString");
        }

        protected virtual SqlConnection MasterConnection()
        {
            var con = new SqlConnection($"Server={InstanceName}; Integrated Security=True;database=master;");
            try
            {
                // The caller owns the returned open connection and must dispose it. If Open fails,
                // the connection is disposed here and the exception is rethrown.
                con.Open();
                return con;
            }
            catch
            {
                con.Dispose();
                throw;
            }
        }
    }
}
