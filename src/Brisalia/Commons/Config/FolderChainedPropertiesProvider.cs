/*
 * Builds a layered properties source from files found in a folder and its parent folders, nearest
 * folder first. Lookups are answered from the first layer with a non-empty value.
 * GetPropertiesProvider derives the folder and the file names from a single properties file path.
 * The watchdog-channel helpers turn the literal path BADDOG into an env.properties path, resolved
 * through files in the user profile and the active channel, and wrap the result in
 * SecretPropertiesProvider. Layers are read once in the constructor, so later file changes are not
 * seen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brisalia.Commons;

namespace Brisalia.Commons.Config
{
    /// <summary>
    /// looks for files on folder chain on the process folder and upper folders till the max number of levels
    /// default is int.Max which means that will recurse to the root
    /// </summary>
    public class FolderChainedPropertiesProvider : IPropertiesProvider
    {
        /// <summary>
        /// Any path other than BADDOG is returned unchanged. For BADDOG,
        /// USERPROFILE/.bad.properties must name an existing channel folder, whose
        /// channel.properties may name a config repository. The appName subfolder of that
        /// repository must exist, and its env.properties is returned. Each missing piece throws an
        /// ArgumentException or FileNotFoundException whose message names the command that repairs
        /// it.
        /// </summary>
        public static string GetPropertiesFileForWatchdogChannel(string propertiesFilePath, string appName)
        {
            if (propertiesFilePath == "BADDOG")
            {
                var userProfile = Environment.GetEnvironmentVariable("USERPROFILE");
                if (!string.IsNullOrEmpty(userProfile))
                {
                    var badLinkFilePath = Path.Combine(userProfile, ".bad.properties");
                    var channelPath = GetChannelPath(badLinkFilePath);
                    if (String.IsNullOrEmpty(channelPath))
                    {
                        throw new ArgumentException("there is no channel property in \"" + badLinkFilePath +
                                                    "\" file - use command: \"bad --activate <channel>\" to create this file.");
                    }
                    if (!Directory.Exists(channelPath))
                    {
                        throw new ArgumentException("channel property in \"" + badLinkFilePath +
                                                    "\" file links to a directory that does not exist: \"bad --activate <channel>\" to fix this issue.");
                    }
                    var configPath = GetConfigPath(Path.Combine(channelPath, "channel.properties"), channelPath);
                    var appConfigPath = Path.Combine(configPath, appName);
                    if (!Directory.Exists(appConfigPath))
                    {
                        throw new ArgumentException("BADDOG directory \"" + appConfigPath +
                                                    "\" has not been found. Check the appName \"" + appName +
                                                    "\" or " +
                                                    "Use command: \"bad --configure <channel>\" to fix this issue.");
                    }
                    return Path.Combine(appConfigPath, "env.properties");
                }
                else
                {
                    throw new ArgumentException("BADDOG properties path cannot be used in this context. Use this only for debugging under IDE.");
                }
            }
            return propertiesFilePath;
        }

        public static IPropertiesProvider GetPropertiesProviderForWatchdogChannel(string propertiesFilePath, string appName)
        {
            return new SecretPropertiesProvider(GetPropertiesProvider(GetPropertiesFileForWatchdogChannel(propertiesFilePath, appName)));
        }

        /// <summary>
        /// A missing or empty cfg.repository means the channel folder itself, and a relative one is
        /// resolved from the channel folder. The catch turns every failure inside the try, not only
        /// loading the file, into the same FileNotFoundException.
        /// </summary>
        private static string GetConfigPath(string channelPropertiesFile, string channelPath)
        {
            string path;
            try
            {
                var channelConfig = PropertiesConfigurationPropertiesProvider.FromFile(channelPropertiesFile);
                var configPath = channelConfig.GetProperty("cfg.repository");
                if (String.IsNullOrEmpty(configPath))
                {
                    path = channelPath;
                }
                else if (!Path.IsPathRooted(configPath))
                {
                    path = Path.Combine(channelPath, configPath);
                }
                else
                {
                    path = configPath;
                }
            }
            catch (Exception)
            {
                throw new FileNotFoundException("unable to load:" + channelPropertiesFile +
                                                " - use command: \"bad --init <channel>\" to create this file.");
            }
            return path;
        }

        /// <summary>
        /// Returns the channel value, possibly null or empty, which the caller checks; any load
        /// failure becomes a FileNotFoundException.
        /// </summary>
        private static string GetChannelPath(string badLinkFilePath)
        {
            try
            {
                var links = PropertiesConfigurationPropertiesProvider.FromFile(badLinkFilePath);
                return links.GetProperty("channel");
            }
            catch (Exception)
            {
                throw new FileNotFoundException("unable to load:" + badLinkFilePath +
                                                " - use command: \"bad --activate <channel>\" to create this file.");
            }
        }

        /// <summary>
        /// The HashSet drops duplicates, so when the given file is itself app.properties or
        /// env.properties, that name is read only once per folder.
        /// </summary>
        public static FolderChainedPropertiesProvider GetPropertiesProvider(string propertiesFilePath)
        {
            var propFileName = Path.GetFileName(propertiesFilePath);
            // The order set is necessary for override the properties from the environment setup.
            var defaultProperties = new HashSet<string>();
            
            defaultProperties.Add(propFileName);
            defaultProperties.Add("app.properties");
            defaultProperties.Add("env.properties");

            var configFolderPath = Path.GetDirectoryName(propertiesFilePath);

            return new FolderChainedPropertiesProvider(configFolderPath, defaultProperties.ToArray());
        }

        /// <summary>
        /// Layers are kept in lookup order: folders from nearest to farthest, and within each
        /// folder in the order of the file-name array.
        /// </summary>
        private readonly List<PropertiesConfigurationPropertiesProvider>  _chain = new List<PropertiesConfigurationPropertiesProvider>();

        /// <summary>
        /// maxParents caps how many folders are visited, counting the starting one. A value of 1
        /// reads only folderPath, and 0 reads nothing and so always throws.
        /// </summary>
        public FolderChainedPropertiesProvider(string folderPath, string[] defaultPropertiesFileNames = null, int maxParents = Int32.MaxValue)
        {
            if (defaultPropertiesFileNames == null)
            {
                defaultPropertiesFileNames = new[] { "env.properties", "app.properties" };
            }
            var folder = folderPath;
            for (int i = 0; i < maxParents; i++)
            {
                foreach (var defaultPropertiesFileName in defaultPropertiesFileNames)
                {
                    var file = Path.Combine(folder, defaultPropertiesFileName);
                    // Only missing files and folders are skipped; other IO or parse errors
                    // propagate out of the constructor.
                    try
                    {
                        using (var fs = File.OpenRead(file))
                        {
                            _chain.Add(PropertiesConfigurationPropertiesProvider.FromPropertiesStream(fs));
                        }
                    }
                    catch (FileNotFoundException)
                    {
                    }
                    catch (DirectoryNotFoundException)
                    {
                    }
                }
                // a relative path ends at the current folder, the empty one
                folder = folder.Length == 0 ? null : Path.GetDirectoryName(folder);
                // The walk stops at a root, where GetDirectoryName gives null. Example: for
                // folderPath config, files in config are read and GetDirectoryName gives the empty
                // string. Path.Combine treats that as the current folder, which is read next, and
                // the step after ends the walk.
                if (folder == null) break;
            }
            // Finding no file at all is an error, so a constructed provider always holds at least
            // one layer.
            if (_chain.Count == 0)
            {
                throw new FileNotFoundException("there were no properties file loaded from " + folderPath + " and its parent folders with name " + String.Join(",", defaultPropertiesFileNames)+".");
            }
        }

        /// <summary>
        /// Empty values count as missing, so an empty entry in a near file lets a farther file's
        /// value through; null means no layer has a non-empty value.
        /// </summary>
        public string GetProperty(string key)
        {
            foreach (var chain in _chain)
            {
                var value = chain.GetProperty(key);
                if (!string.IsNullOrEmpty(value))
                {
                    return value;
                }
            }
            return null;
        }

        /// <summary>
        /// Built by merging every layer, so each read copies all entries again.
        /// </summary>
        public IEnumerable<string> Keys
        {
            get
            {
                return ToDictionary().Keys;
            }
        }

        /// <summary>
        /// Layers are applied farthest first so that nearer ones overwrite them, giving the same
        /// precedence as GetProperty. Unlike GetProperty, an empty value in a nearer file still
        /// replaces a farther non-empty one here.
        /// </summary>
        public Dictionary<string,string> ToDictionary()
        {
            var result = new Dictionary<string, string>();

            foreach (PropertiesConfigurationPropertiesProvider chain in _chain.Reverse<PropertiesConfigurationPropertiesProvider>())
            {
                foreach (KeyValuePair<string, string> keyValuePair in chain.ToDictionary())
                {
                    result[keyValuePair.Key] = keyValuePair.Value;
                }
            }

            return result;
        }
    }
}
