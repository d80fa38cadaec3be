/*
 * Gives each NUnit test its own LocalDB database, copied from a template file. Once per
 * initializer type, the static constructor creates a template .mdf, runs the initializer on it and
 * detaches it. SetUpDb then copies the template into a fresh folder, attaches the copy through the
 * connection string and registers it as DBConnectionString. TearDownDb detaches and deletes the
 * copy, and DbFileName carries its path from setup to teardown.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Brisalia.Commons.Config;
using Brisalia.Commons.Database;
using NUnit.Framework;

namespace Brisalia.Commons.Testing
{
    [TestFixture]
    public abstract class FileLocalDbUnitTest<ProductInitializerT> where ProductInitializerT : ProductInitializer, new()
    {
        public string DbFileName;
        public static string TempFolder;
        public static string TemplateDatabaseFile;
        public static string GetFileConnectionString(string fileName) =>
            $"Server=(LocalDB)\\MSSQLLocalDB; Integrated Security=true ;AttachDbFileName=\"{fileName}\"";

        public string EnsureDb(string name)
        {
            do
            {
                // The Guid without hyphens has 32 hex digits: the first 8 name a subfolder and the
                // other 24 name the file. The loop retries until the path is unused.
                string id = Guid.NewGuid().ToString().Replace("-", "");
                DbFileName = Path.Combine(TempFolder, id.Substring(0, 8), id.Substring(8) + ".mdf");
            } while (File.Exists(DbFileName));

            Directory.CreateDirectory(Path.GetDirectoryName(DbFileName));
            // Copying the detached template gives each test an already initialized schema without
            // rerunning the initializer.
            File.Copy(TemplateDatabaseFile, DbFileName);

            return GetFileConnectionString(DbFileName);
        }

        /// <summary>
        /// Static state exists per closed generic type, so each ProductInitializerT gets its own
        /// folder and template.
        /// </summary>
        static FileLocalDbUnitTest()
        {
            string id = Guid.NewGuid().ToString().Replace("-", "");
            TempFolder = Path.Combine("C:\\temp", "UT" + id.Substring(0, 8));
            ClearFolder(TempFolder);

            TemplateDatabaseFile = Path.Combine(TempFolder, id.Substring(8) + ".mdf");
            

            Directory.CreateDirectory(TempFolder);

            CreateSqlDatabase(TemplateDatabaseFile);
            var templateDBConnectionString = GetFileConnectionString(TemplateDatabaseFile);
            var props = new TestInteractivePropertiesProvider
            {
                PropertiesProvider = new TestPropertiesProvider {ConnectionString = templateDBConnectionString}
            };
            var product = new ProductInitializerT();
            // The connection string attaches the template file, so FreshInitialize and then
            // Upgrade write into it.
            product.FreshInitialize(props, "DBConnectionString");
            product.Upgrade(props, "DBConnectionString");


            // The full path serves as the database name, as it does for a file attached through
            // AttachDbFileName without an Initial Catalog. Detaching releases the file so EnsureDb
            // can copy it.
            DetachDatabase(TemplateDatabaseFile);

            // When the process exits, the whole temp folder is removed, including the template and
            // any leftover copies.
            AppDomain.CurrentDomain.ProcessExit += (sender, args) => { Directory.Delete(TempFolder, true); };
        }

        /// <summary>
        /// Deletes the files, then recurses into subfolders, then deletes the folder itself,
        /// swallowing every error. A missing folder just returns.
        /// </summary>
        private static void ClearFolder(string folder)
        {
            try
            {
                var files = Directory.GetFiles(folder);
                foreach (var file in files)
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch
                    {
                        // ignored
                    }
                }

                foreach (var subDir in Directory.GetDirectories(folder))
                {
                    ClearFolder(subDir);
                }

                try
                {
                    Directory.Delete(folder, true);
                }
                catch
                {
                    // ignored
                }
            }
            catch
            {
                // ignored
            }
        }

        public string ConnectionString { get; set; }

        public string Catalog { get; set; }

        [SetUp]
        public void SetUpDb()
        {
            // For example, test MyTest at 14:30:05 gives D_143005_MyTest. The file path comes from
            // EnsureDb's random id.
            Catalog = "D_" + DateTime.Now.ToString("HHmmss") + "_" + TestContext.CurrentContext.Test.MethodName;
            ConnectionString = EnsureDb(Catalog);
            DbManipulation.AddConnectionStringToGlobalConfiguration(ConnectionString, "DBConnectionString"
                , "System.Data.SqlClient");
        }

        [TearDown]
        public void TearDownDb()
        {
            // Detaching first ends sessions and releases the file, which File.Delete needs.
            // Deleting the folder removes the per-test subfolder that EnsureDb created.
            DetachDatabase(DbFileName);
            DbManipulation.RemoveConnectionStringToGlobalConfiguration("DBConnectionString");
            File.Delete(DbFileName);
            Directory.Delete(Path.GetDirectoryName(DbFileName), true);
        }

        /// <summary>
        /// Creates an SQL database.
        /// </summary>
        public static void CreateSqlDatabase(string filename)
        {
            string dbname = Path.GetFileNameWithoutExtension(filename);
            using (var conn = new SqlConnection("Server=(LocalDB)\\MSSQLLocalDB; Integrated Security=true;Initial Catalog=master;"))
            {
                conn.Open();
                using (SqlCommand cmd = conn.CreateCommand())

                {
                    // Creates the database with its primary file at the given path. Identifiers
                    // have brackets doubled, so a]b becomes [a]]b], and literals have quotes
                    // doubled.
                    cmd.CommandText = "CREATE DATABASE [" + EscapeIdentifier(dbname) + "] ON PRIMARY (NAME='" + EscapeLiteral(dbname) + "', FILENAME='" + EscapeLiteral(filename) + "')";
                    cmd.ExecuteNonQuery();
                    // Single-user mode with rollback immediate ends other sessions so the
                    // following detach can succeed, leaving only the file.
                    cmd.CommandText = "ALTER DATABASE [" + EscapeIdentifier(dbname) + "] SET SINGLE_USER WITH ROLLBACK IMMEDIATE;";
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = $"EXEC sp_detach_db '{EscapeLiteral(dbname)}', 'true'";
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Detaches a database.
        /// </summary>
        public static void DetachDatabase(string fileName)
        {
            using (var conn = new SqlConnection("Server=(LocalDB)\\MSSQLLocalDB; Integrated Security=true;Initial Catalog=master;"))
            {
                conn.Open();
                using (SqlCommand cmd = conn.CreateCommand())
                {
                    // Taking the database offline with rollback immediate ends open sessions
                    // before the detach.
                    cmd.CommandText = "ALTER DATABASE [" + EscapeIdentifier(fileName) + "] SET OFFLINE WITH ROLLBACK IMMEDIATE;";

                    cmd.ExecuteNonQuery();
                    cmd.CommandText = $"EXEC sp_detach_db '{EscapeLiteral(fileName)}', 'true'";
                    cmd.ExecuteNonQuery();
                }
            }
        }

        private static string EscapeIdentifier(string name) => name?.Replace("]", "]]");

        private static string EscapeLiteral(string value) => value?.Replace("'", "''");
    }
}
