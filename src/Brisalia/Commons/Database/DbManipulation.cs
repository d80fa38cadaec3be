/*
 * Both public methods make ConnectionStrings writable by setting private read-only flags through
 * reflection, change the collection, and restore read-only in finally, so a throwing Remove or Add
 * still leaves it locked.
 */
using System.Configuration;
using System.Reflection;

namespace Brisalia.Commons.Database
{
    /// <summary>
    /// Adds or removes connection strings of the running process' configuration (ConfigurationManager.ConnectionStrings), in memory only.
    /// </summary>
    public static class DbManipulation
    {
        public static void AddConnectionStringToGlobalConfiguration(string connectionString, string name, string providerName)
        {
            var connectionStrings = ConfigurationManager.ConnectionStrings;
            SetReadOnly(connectionStrings, false);
            try
            {
                // Removing first lets Add replace an entry with the same name instead of failing
                // on the duplicate.
                connectionStrings.Remove(name);
                connectionStrings.Add(new ConnectionStringSettings(name, connectionString, providerName));
            }
            finally
            {
                SetReadOnly(connectionStrings, true);
            }
        }

        public static void RemoveConnectionStringToGlobalConfiguration(string name)
        {
            var connectionStrings = ConfigurationManager.ConnectionStrings;
            SetReadOnly(connectionStrings, false);
            try
            {
                connectionStrings.Remove(name);
            }
            finally
            {
                SetReadOnly(connectionStrings, true);
            }
        }

        // .NET Framework keeps the read-only flags in "_bReadOnly" / "bReadOnly", Mono in "readOnly"
        private static void SetReadOnly(ConnectionStringSettingsCollection connectionStrings, bool readOnly)
        {
            // The fields are looked up on the declaring base classes because GetField with
            // NonPublic doesn't return private fields of base types; each one is then set on the
            // collection instance.
            foreach (var type in new[] { typeof(ConfigurationElement), typeof(ConfigurationElementCollection) })
            {
                foreach (var fieldName in new[] { "_bReadOnly", "bReadOnly", "readOnly" })
                {
                    var field = type.GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic);
                    // Names absent on the running runtime give null and are skipped; the bool
                    // check keeps a same-named field of another type from being set.
                    if (field != null && field.FieldType == typeof(bool))
                    {
                        field.SetValue(connectionStrings, readOnly);
                    }
                }
            }
        }
    }
}
