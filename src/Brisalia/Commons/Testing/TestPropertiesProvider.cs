/*
 * Supplies fixed test configuration: a connection string, set directly or derived from a database
 * name, plus canned answers for other keys.
 */
using System;
using System.Collections.Generic;

namespace Brisalia.Commons.Testing
{
    public class TestPropertiesProvider : Brisalia.Commons.Config.IPropertiesProvider, Brisalia.Commons.NetStandard2.Config.IPropertiesProvider
    {
        private string _connectionString;
        private string _dbName;

        public TestPropertiesProvider()
        {
        }

        public TestPropertiesProvider(string dbName)
        {
            DbName = dbName;
        }

        /// <summary>
        /// Reading this before either setter has run throws. Setting it clears DbName.
        /// </summary>
        public string ConnectionString
        {
            get
            {
                if (_connectionString == null)
                {
                    throw new Exception ("Connection string not initialized");
                }
                return _connectionString;
            }
            set
            {
                _connectionString = value;
                _dbName = null;
            }
        }

        public string DbName
        {
            get { return _dbName; }
            // For example, DbName "Foo" yields a SQL Express connection string with initial
            // catalog=Foo.
            set
            {
                _dbName = value;
                _connectionString = "Server=.\\sqlexpress;initial catalog=" + _dbName + ";Integrated Security=True;";
            }
        }

        /// <summary>
        /// Connection-string keys return the field directly, or null if it is unset. They are
        /// checked before PropertiesOverride, so overrides cannot replace them. Any other unknown
        /// key gets a made-up value, so "app.name" returns "app.name Value".
        /// </summary>
        public string GetProperty(string key)
        {
            if (key.EndsWith(".connection.string")) return _connectionString;
            switch (key)
            {
                case "DBConnectionString":
                    return _connectionString;
                case "license.code":
                    return "<LICENSE_CODE>";
            }
            if (PropertiesOverride != null)
            {
                if (PropertiesOverride.TryGetValue(key, out var value)) return value;
            }

            return key + " Value";
        }

        public Dictionary<string, string> PropertiesOverride;

        /// <summary>
        /// Enumerating the keys is not supported and throws.
        /// </summary>
        public IEnumerable<string> Keys { get { throw new NotSupportedException(); } }
    }
}
