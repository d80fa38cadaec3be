/*
 * Holds one parsed log entry. LogParser fills it, using null wherever the header shows (null).
 */
using System;
using Common.Logging;

namespace Brisalia.Commons.Diagnostics
{
    public class LogRecord
    {
        public DateTime DateTime;
        public LogLevel Level;
        public int? ThreadId;
        public int? RequestId;
        public Guid? AccountId;
        public string Message;
    }
}
