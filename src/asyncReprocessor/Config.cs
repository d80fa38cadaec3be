/*
 * Loads the reprocessor's settings into static fields when Parse runs. Credentials, the account,
 * folder and version ids, and the pause come from the application's configuration. The ppdf
 * connection string and base URL come from an env.properties file under the app.path folder.
 * Per-format flags and setting ids are kept in a private map keyed by FileFormatType, and the two
 * computed properties read that map. Parse must therefore run before either property is read, or
 * the map is still null and they fail.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Brisalia.Commons.Config;
using Brisalia.Commons.NetStandard2.Config;
using Brisalia.ppdf.Contracts;
using PropertiesParser = Brisalia.Commons.Config.PropertiesParser;

namespace asyncReprocessor
{
    public static class Config
    {
        public static string PpdfConnectionString;
        public static Uri PpdfUrl;
        public static string Username;
        public static string Password;
        public static Guid? AccountId;
        public static List<Guid> FolderIds;
        public static List<Guid> VersionIds;
        public static string VersionIdSource;
        private static Dictionary<FileFormatType, ContentTypeConfig> _content;
        private static List<string> _docTypeKeys;
        public static double PauseInSeconds;

        /// <summary>
        /// Builds a new set on each read, holding the lowercased enum names of the enabled formats,
        /// such as std and img when only documents and images are switched on.
        /// </summary>
        public static HashSet<string> DocTypesToProcess => new HashSet<string>(_content.Where(c => c.Value.ShouldProcess).Select(c => c.Key.ToString().ToLower()));

        /// <summary>
        /// Maps lowercased format names to their setting id and skips formats with no id
        /// configured, so the cast to Guid never meets a null.
        /// </summary>
        public static Dictionary<string, Guid> AllContentPolicies =>
            _content.Where(c => c.Value.ContentSettingId != null).
                ToDictionary(c => c.Key.ToString().ToLower(), c => (Guid)c.Value.ContentSettingId);

        public static void Parse()
        {
            PropertiesParser myConfig = new PropertiesParser(new ConfigurationManagerPropertiesProvider());

            Username = myConfig.GetValue("username");
            Password = myConfig.GetValue("password");
            AccountId = ParseGuid("account.id", myConfig);
            
            
            // This provider is located from the app.path value read from the first one, so
            // app.path must be set before these lookups work.
            PropertiesParser ppdfConfig = new PropertiesParser(FolderChainedPropertiesProvider.GetPropertiesProvider($"{myConfig.GetValue("app.path")}/config/env.properties"));
            PpdfConnectionString = ppdfConfig.GetValue("ppdf.connection.string");
            PpdfUrl = new Uri(ppdfConfig.GetValue("ppdf.base.url"));

            // A missing or empty folder.ids gives an empty list, while any malformed entry throws.
            FolderIds = ConvertStringToGuidList(myConfig.GetValue("folder.ids", null, null, false), "folder");
            // Starts empty so the check below sees no ids when version.ids turns out to be a file
            // path rather than a GUID list.
            VersionIds = new List<Guid>();

            _content = new Dictionary<FileFormatType, ContentTypeConfig>
            {
                { FileFormatType.std, new ContentTypeConfig { ShouldProcess = ParseBoolean("reprocess.documents", myConfig), ContentSettingId = ParseGuid("document.setting.id", myConfig) } },
                { FileFormatType.img, new ContentTypeConfig { ShouldProcess = ParseBoolean("reprocess.images", myConfig), ContentSettingId = ParseGuid("image.setting.id", myConfig) } },
                { FileFormatType.vid, new ContentTypeConfig { ShouldProcess = ParseBoolean("reprocess.videos", myConfig), ContentSettingId = ParseGuid("video.setting.id", myConfig) } },
                { FileFormatType.aud, new ContentTypeConfig { ShouldProcess = ParseBoolean("reprocess.audios", myConfig), ContentSettingId = ParseGuid("audio.setting.id", myConfig) } }
            };

            // Collects a key for each enabled format; here it serves only to require at least one
            // enabled format when version ids are given.
            _docTypeKeys = new List<string>();
            if (ParseBoolean("reprocess.documents", myConfig)) _docTypeKeys.Add("std");
            if (ParseBoolean("reprocess.images", myConfig)) _docTypeKeys.Add("img");
            if (ParseBoolean("reprocess.audios", myConfig)) _docTypeKeys.Add("aud");
            if (ParseBoolean("reprocess.videos", myConfig)) _docTypeKeys.Add("vid");

            string versionIds = myConfig.GetValue("version.ids", null, null, false);
            if (!string.IsNullOrEmpty(versionIds))
            {
                // version.ids is first read as a comma list of GUIDs; if any entry fails, the
                // whole value is tried as a file path instead, e.g. ids.txt is kept in
                // VersionIdSource when that file exists.
                try
                {
                    VersionIds = ConvertStringToGuidList(versionIds, "version");
                }
                catch (FormatException)
                {
                    try
                    {
                        // Errors while checking the path are swallowed; the check below then
                        // reports the value as neither GUIDs nor a file.
                        if (File.Exists(versionIds)) VersionIdSource = versionIds;
                    }
                    catch { /*ignore exceptions*/ }
                }
                
                if (!VersionIds.Any() && string.IsNullOrEmpty(VersionIdSource))
                {
                    throw new FormatException($"version.ids value of {versionIds} contains neither valid GUIDs nor a valid source file path.");
                }

                if (!_docTypeKeys.Any())
                {
                    throw new FormatException($"No content types: documents/images/audios/videos were selected for processing with version ids.");
                }
            }

            // A missing pause.in.seconds gives 0.
            PauseInSeconds = ParseDouble("pause.in.seconds", myConfig);

        }

        /// <summary>
        /// Empty or missing keys read as false; bool.TryParse accepts true or false in any letter
        /// case, so yes or 1 throws.
        /// </summary>
        private static bool ParseBoolean(string id, PropertiesParser config)
        {
            string value = config.GetValue(id, null, null, false);
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            else
            {
                bool result;
                if (!bool.TryParse(value, out result))
                    throw new FormatException(string.Format("{0} in the config file ({1}) is not a proper BOOL.", id, value));
                else
                    return result;
            }

        }

        /// <summary>
        /// Returns null for an empty or missing key and throws on text that is not a GUID, so a bad
        /// id stops Parse instead of being dropped.
        /// </summary>
        private static Guid? ParseGuid(string id, PropertiesParser config)
        {
            string value = config.GetValue(id, null, null, false);

            if (string.IsNullOrEmpty(value)) return null;
            else
            {
                Guid result;
                if (!Guid.TryParse(value, out result))
                    throw new FormatException(string.Format("{0} in the config file ({1}) is not a proper GUID.", id, value));
                else
                    return result;
            }
        }

        /// <summary>
        /// Parses with the invariant culture, so 1,250.5 reads as 1250.5 on any machine locale; an
        /// empty value gives 0.
        /// </summary>
        private static double ParseDouble(string id, PropertiesParser config)
        {
            string value = config.GetValue(id, null, null, false);

            if (string.IsNullOrEmpty(value)) return 0;
            else
            {
                double result;
                if (!double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result))
                    throw new FormatException(string.Format("{0} in the config file ({1}) is not a proper decimal number.", id, value));
                else
                    return result;
            }
        }
        
        /// <summary>
        /// Empty entries are removed, so a,,b gives two parts; each part is trimmed before parsing,
        /// and bad parts are gathered so one exception names all of them, untrimmed, instead of
        /// stopping at the first.
        /// </summary>
        private static List<Guid> ConvertStringToGuidList(string source, string listType)
        {
            List<Guid> result = new List<Guid>();

            if (string.IsNullOrEmpty(source)) return result;
            string[] parts = source.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            List<string> errors = new List<string>();
            foreach (string id in parts)
            {
                Guid newGuid;
                if (!Guid.TryParse(id.Trim(), out newGuid))
                {
                    errors.Add(id);
                }
                else
                {
                    result.Add(newGuid);
                }
            }

            if (errors.Any())
            {
                throw new FormatException(string.Format("The following {0} IDs in the config file are not proper GUIDs: {1}", listType, string.Join(", ", errors)));
            }

            return result;
        }
    }
}
