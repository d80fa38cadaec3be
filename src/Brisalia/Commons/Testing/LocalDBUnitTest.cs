/*
 * Gives each NUnit test a freshly created and initialized database on the local SQL Express
 * instance. SetUpDb builds a unique catalog name. EnsureDb drops any database with that name,
 * creates it, and runs the initializer's FreshInitialize and then Upgrade. The connection string
 * is then registered as DBConnectionString. TearDownDb unregisters it and drops the database.
 */
using System;
using System.Data.SqlClient;
using Brisalia.Commons.Database;
using NUnit.Framework;

namespace Brisalia.Commons.Testing
{
    [TestFixture, Obsolete]
    public abstract class LocalDbUnitTest<ProductInitializerT> where ProductInitializerT : ProductInitializer, new()
    {
        public string ConnectionString { get; set; }

        public string Catalog { get; set; }

        public string EnsureDb(string name)
        {
            using (var conn = new SqlConnection("Server=.\\sqlexpress; Integrated Security=True;database=master;")
            ) {
                conn.Open();

                SqlCommand cmd = conn.CreateCommand();
                // Single-user mode with rollback immediate ends other sessions so the drop does
                // not fail on an open connection.
                cmd.CommandText = "IF EXISTS(select * from sys.databases where name='" + EscapeLiteral(name) +
                                  "') BEGIN ALTER DATABASE [" + EscapeIdentifier(name) +
                                  "] SET SINGLE_USER WITH ROLLBACK IMMEDIATE;DROP DATABASE [" + EscapeIdentifier(name) +
                                  "] END";
                cmd.ExecuteNonQuery();

                SqlCommand cmd2 = conn.CreateCommand();
                cmd2.CommandText = "CREATE DATABASE [" + EscapeIdentifier(name) + "]";
                cmd2.ExecuteNonQuery();
            }


            var dbConnString = "Server=.\\sqlexpress;initial catalog=" + name + ";Integrated Security=True;";
            var props = new TestInteractivePropertiesProvider
            {
                PropertiesProvider = new TestPropertiesProvider {ConnectionString = dbConnString}
            };
            ProductInitializerT product = new ProductInitializerT();

            // The test provider hands the new database's connection string to the initializer
            // whenever the initializer asks for properties.
            product.FreshInitialize(props, "DBConnectionString");
            product.Upgrade(props, "DBConnectionString");


            return dbConnString;
        }


        public void DeleteDatabase(string name)
        {
            using (var conn = new SqlConnection("Server=.\\sqlexpress; Integrated Security=True;database=master;")
            ) {
                conn.Open();

                SqlCommand cmd = conn.CreateCommand();
                // Unlike EnsureDb, this drops without an existence check, so a missing database
                // makes ExecuteNonQuery throw.
                cmd.CommandText = "ALTER DATABASE [" + EscapeIdentifier(name) +
                                  "] SET SINGLE_USER WITH ROLLBACK IMMEDIATE;DROP DATABASE [" + EscapeIdentifier(name) + "]";
                cmd.ExecuteNonQuery();
            }
        }

        [SetUp]
        public void SetUpDb()
        {
            // The Guid's last hyphen group has 12 hex digits, so the name is a 14-digit timestamp,
            // those 12 digits and the test method name.
            var ids = Guid.NewGuid().ToString().Split('-');
            Catalog = DateTime.Now.ToString("yyyyMMddHHmmss") + "_" + ids[ids.Length - 1] + "_" +
                      TestContext.CurrentContext.Test.MethodName;
            ConnectionString = EnsureDb(Catalog);
            DbManipulation.AddConnectionStringToGlobalConfiguration(ConnectionString, "DBConnectionString"
                , "System.Data.SqlClient");
        }

        [TearDown]
        public void TearDownDb()
        {
            // Teardown reverses setup: it unregisters the connection string first, then drops the
            // database named in Catalog.
            DbManipulation.RemoveConnectionStringToGlobalConfiguration("DBConnectionString");
            DeleteDatabase(Catalog);
        }

        private static string EscapeIdentifier(string name) => name?.Replace("]", "]]");

        private static string EscapeLiteral(string value) => value?.Replace("'", "''");
    }
}
