/*
 * Finds the log files in the folder reported by an ILogLibraryUtils. The part of each .log file
 * name before its last dash is treated as a group name. Listing the groups and looking up a
 * group's file both follow this naming rule.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Brisalia.Commons.Diagnostics
{
    public class LogFilesLoader
    {
        private readonly ILogLibraryUtils _logLibraryUtils;

        public LogFilesLoader(ILogLibraryUtils logLibraryUtils)
        {
            _logLibraryUtils = logLibraryUtils;
        }

        public IEnumerable<string> GetGroupNames(IEnumerable<string> includedLogGroups)
        {
            // Keeps only groups that are both on disk and in the given list, each appearing once.
            return LoadGroupNames().Intersect(includedLogGroups);
        }

        private IEnumerable<String> LoadGroupNames()
        {
            var groups = new HashSet<string>();
            var path = _logLibraryUtils.GetFolderPath();
            // The extension test is case-sensitive, so a file ending in .LOG is ignored. Names
            // without a dash give no group.
            foreach (var filePath in Directory.GetFiles(path).Where(x => Path.GetExtension(x) == ".log").ToArray())
            {
                var fileName = Path.GetFileNameWithoutExtension(filePath);
                var dashIndex = fileName.LastIndexOf('-');
                if (dashIndex != -1)
                {
                    // Example: service-part-3.log gives the group service-part.
                    var group = fileName.Substring(0, dashIndex);
                    groups.Add(group);
                }
            }

            return groups;
        }

        /// <summary>
        /// Among the matching files, the name sorted last while ignoring case wins, so svc-2.log
        /// beats svc-10.log. Returns null when no file matches.
        /// </summary>
        public String GetFilePathFromGroup(string groupName)
        {
            // the group is the file name up to its last '-', as LoadGroupNames reads it
            return Directory.GetFiles(_logLibraryUtils.GetFolderPath())
                .Where(x => Path.GetFileName(x).StartsWith(groupName) && Path.GetFileNameWithoutExtension(x).LastIndexOf('-') == groupName.Length && Path.GetExtension(x) == ".log")
                .OrderBy(x => x, StringComparer.OrdinalIgnoreCase)
                .LastOrDefault();
        }
    }
}
