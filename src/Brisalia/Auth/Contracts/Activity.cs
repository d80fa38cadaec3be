/*
 * Records one logged access event: when it happened, whether it succeeded, which document,
 * session, reader, client and computer were involved, and any error text. The parameterless
 * constructor stamps ActivityDate with the current UTC time. The other constructor takes the time
 * from the caller. TrimToDbMaxLengths shortens selected string properties to fixed lengths and
 * logs each cut.
 */
using Common.Logging;
using System;
using System.Collections.Generic;

namespace Brisalia.Auth.Contracts {
    public class Activity
    {
        private static readonly ILog _log = LogManager.GetLogger<Activity>();
	    public Activity()
	    {
		    ActivityDate = DateTime.UtcNow;
	    }

	    public Activity(DateTime time)
	    {
		    ActivityDate = time;
	    }

        public long Id { get; set; }
        public DateTime ActivityDate { get; set; }
        public bool IsSuccess { get; set; }

        public Guid? DocId { get; set; }
        public Guid? VersionId { get; set; }
        public string DocCode { get; set; }
        public string Filename { get; set; }
        
        public string DocTitle { get; set; }
        public string SessionId { get; set; }
        public string ReaderId { get; set; }
        public string ReaderName { get; set; }
        public string GroupNames { get; set; }
        public string IpAddress { get; set; }
        public string CountryCode { get; set; }
        public string ComputerId { get; set; }
        public string Message { get; set; }
        public bool IsIgnored { get; set; }
        public string Type { get; set; }
        public string ClientAppName { get; set; }
        public string ClientAppVersion { get; set; }
        public string ClientLanguage { get; set; }
        public string ClientOperatingSystem { get; set; }
        public string ClientDeviceName { get; set; }
        public string ContentType { get; set; }
        public string ErrorTokens { get; set; }
        public string FormattedErrorMessage { get; set; }

        /// <summary>
        /// Walks a table of property names and limits. When a property's text is longer than its
        /// limit, the property is set to its first limit characters. Null and empty values are
        /// skipped. Properties not in the table, such as DocTitle, Message and
        /// FormattedErrorMessage, keep any length. Example: a CountryCode of "ABCDEFG" (7
        /// characters, limit 5) becomes "ABCDE".
        /// </summary>
        public void TrimToDbMaxLengths()
        {
            var mapping = new Dictionary<string, int>
            {
                { nameof(DocCode), 25 },
                { nameof(SessionId), 200 },
                { nameof(ReaderId), 200 },
                { nameof(ReaderName), 100 },
                { nameof(IpAddress), 50 },
                { nameof(ComputerId), 100 },
                { nameof(CountryCode), 5 },
                { nameof(Filename), 250 },
                { nameof(Type), 50 },
                { nameof(ClientAppName), 255 },
                { nameof(ClientAppVersion), 255 },
                { nameof(ClientLanguage), 255 },
                { nameof(ClientOperatingSystem), 255 },
                { nameof(ClientDeviceName), 255 },
                { nameof(ContentType), 3 },
            };

            foreach (string columnName in mapping.Keys)
            {
                // Each property is found by reflection from its nameof key, so the table follows
                // property renames.
                var valueToTrim =
                    GetType().GetProperty(columnName).GetValue(this)?.ToString();

                if (!string.IsNullOrEmpty(valueToTrim) && valueToTrim.Length > mapping[columnName])
                {
                    // The log line contains the full untrimmed value.
                    _log.InfoFormat("Activity {0} value {1} was trimmed to {2} characters.", columnName, valueToTrim, mapping[columnName]);
                    GetType().GetProperty(columnName)
                        .SetValue(this, valueToTrim.Substring(0, mapping[columnName]));
                }
            }
        }
    }
}
