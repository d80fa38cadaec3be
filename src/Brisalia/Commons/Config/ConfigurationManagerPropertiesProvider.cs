/*
 * Reads settings through ConfigurationManager. Keys in the optional connection-string set are
 * looked up in connectionStrings and all other keys in appSettings; a missing entry gives null.
 */
using System.Collections.Generic;
using System.Configuration;

namespace Brisalia.Commons.Config;

public class ConfigurationManagerPropertiesProvider : IPropertiesProvider
{
    private readonly ISet<string> _connectionStringIds;

    public ConfigurationManagerPropertiesProvider(ISet<string> connectionStringIds = null)
    {
        _connectionStringIds = connectionStringIds;
    }

    public string GetProperty(string key)
    {
        if (_connectionStringIds != null && _connectionStringIds.Contains(key))
        {
            var connectionSetting = ConfigurationManager.ConnectionStrings[key];
            if (connectionSetting == null) return null;
            return connectionSetting.ConnectionString;
        }
        return ConfigurationManager.AppSettings[key];
    }

    /// <summary>
    /// Only appSettings keys are listed; connection-string ids are not.
    /// </summary>
    public IEnumerable<string> Keys
    {
        get
        {
            return ConfigurationManager.AppSettings.AllKeys;
        }
    }
}
