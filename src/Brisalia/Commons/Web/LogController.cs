/*
 * Web API controller that lists log groups and returns parsed records for one group. The records
 * are filtered by the requesting account and a minimum level. Reading starts with the group's main
 * file and continues through numbered files (".1", ".2", and so on) until the limit is met or a
 * numbered file is missing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Http;
using Common.Logging;
using Brisalia.Commons.Diagnostics;
using Brisalia.Commons.Security;

namespace Brisalia.Commons.Web
{
    public class LogController : ApiController
    {
        private readonly LogFilesLoader _logFilesLoader;
        private readonly IRequestAccountProvider _requestAccountProvider;
        private readonly IEnumerable<string> _includedGroups;

        public LogController(ILogLibraryUtils logUtils, IRequestAccountProvider requestAccountProvider, IIncludedLogGroupsProvider includedLogGroupsProvider)
        {
            _logFilesLoader = new LogFilesLoader(logUtils);
            _requestAccountProvider = requestAccountProvider;
            _includedGroups = includedLogGroupsProvider.GetIncludedGroups();
            // The controller is constructed per request, so every call flushes buffered log output
            // before files are read.
            logUtils.ForceBuffersFlush();
        }

        public IEnumerable<string> GetGroups()
        {
            return _logFilesLoader.GetGroupNames(_includedGroups);
        }

        /// <summary>
        /// Without arguments, this returns up to 100 records at Warn level or above.
        /// </summary>
        public IEnumerable<LogRecord> GetRecords(string id, LogLevel minLevel = LogLevel.Warn, int limit = 100)
        {
            return GetLogRecordsInternal(id, minLevel, limit);
        }

        private IEnumerable<LogRecord> GetLogRecordsInternal(string id, LogLevel minLevel, int limit)
        {
            var accountId = _requestAccountProvider.GetAccountId(this.Request);
            
            try
            {
                var logFilePath = _logFilesLoader.GetFilePathFromGroup(id);
                var records = GetLogRecordsFromFile(logFilePath, accountId, minLevel, limit);

                int i = 1;
                // For example, with a limit of 100 and 40 records from the main file, ".1" is
                // asked for 60. If it holds only 25, ".2" is asked for 35, and so on. A numbered
                // file that yields no records does not stop the loop, only a missing one does.
                while (records.Count < limit)
                {
                    try
                    {
                        records.AddRange(GetLogRecordsFromFile(logFilePath + "." + i, accountId, minLevel, limit - records.Count));
                        i++;
                    }
                    catch (FileNotFoundException)
                    {
                        break;
                    }
                }

                return records;
            }
            catch (FileNotFoundException)
            {
                return Enumerable.Empty<LogRecord>();
            }
        }

        private static List<LogRecord> GetLogRecordsFromFile(string logFilePath, Guid accountId, LogLevel minLevel, int maxLogsCount)
        {
            // FileShare.ReadWrite lets the file be opened while the logger still holds it open for
            // writing.
            using (var stream = new FileStream(logFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                return LogParser.Parse(stream, accountId, minLevel, maxLogsCount);
            }
        }
    }
}
