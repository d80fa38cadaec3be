/*
 * Reads a text log backwards from its end and returns the newest records first. It stops at the
 * start of the stream or once maxLogsCount records have passed the filters. The stream is read in
 * chunks into a byte buffer and split on LF (10) and CR (13) bytes. Each line that
 * GetHeaderLineMatch accepts starts a record. The lines that followed it in the file have already
 * been met, because reading runs backwards, and they become the rest of its message. The stream
 * must support seeking.
 */
using Common.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Brisalia.Commons.Diagnostics
{
    public class LogParser
    {
        /// <summary>
        /// The defaults keep records at Warn or above for any account. A non-empty accountId keeps
        /// only records tagged with that account, never (null) ones.
        /// </summary>
        public static List<LogRecord> Parse(Stream stream, Guid accountId = default(Guid), LogLevel minLevel = LogLevel.Warn, int maxLogsCount = 100)
        {
            var result = new List<LogRecord>();

            stream.Seek(0, SeekOrigin.End);
            var bufferSize = 4096;
            var buffer = new byte[bufferSize];
            // Counts the bytes of an unfinished line carried over from the previous chunk. They
            // sit at the end of the buffer, and the next read fills the space before them.
            var skipFromCurrentOffsetBack = 0;
            var skipFromStart = 0;

            var partialLines = new List<string>();
            var searchInProgress = true;
            while (searchInProgress)
            {
                // lastNewLinePositionInNewBatch marks the inclusive end of the line being
                // assembled. It starts at the buffer's last byte because the carried bytes
                // continue the newest partial line.
                var newLinePosition = bufferSize - 1;
                var currentBufferPosition = bufferSize - skipFromCurrentOffsetBack;
                var lastNewLinePositionInNewBatch = newLinePosition;
                // Gives how far the start of this read would lie from the stream start. Zero or
                // less means this chunk reaches the beginning of the file.
                var streamInternalOffset = stream.Position - currentBufferPosition;
                var fromStreamStartBackPos = currentBufferPosition - 1;
                if (streamInternalOffset > 0)
                {
                    // Reads the bytes just before the current position, then moves back again so
                    // the next pass continues further up the file.
                    stream.Seek(-currentBufferPosition, SeekOrigin.Current);
                    stream.Read(buffer, 0, currentBufferPosition);
                    stream.Seek(-currentBufferPosition, SeekOrigin.Current);
                }
                else
                {
                    stream.Seek(0, SeekOrigin.Begin);
                    // Example: with 1000 bytes wanted but only 300 before the position,
                    // skipFromStart is 700. The 300 bytes land at buffer[700..999], staying
                    // aligned with the carried bytes behind them.
                    skipFromStart = -(int)streamInternalOffset;
                    currentBufferPosition -= skipFromStart;
                    stream.Read(buffer, skipFromStart, currentBufferPosition);
                    stream.Seek(0, SeekOrigin.Begin);
                    searchInProgress = false;
                }

                // Scans backwards from the newest byte read. The carried bytes above it hold no
                // line break, so they need no scan.
                for (int i = fromStreamStartBackPos; i >= skipFromStart; i--)
                {
                    var bufferByte = buffer[i];
                    string read;
                    if (bufferByte == 10 || bufferByte == 13)
                    {
                        // The line runs from just after this break to
                        // lastNewLinePositionInNewBatch inclusive. An empty span between two
                        // adjacent breaks is dropped below.
                        var readPos = i + 1;
                        var readLength = lastNewLinePositionInNewBatch - i;
                        read = Encoding.Default.GetString(buffer, readPos, readLength);
                        // A CR right before an LF belongs to the same CRLF break, so it is stepped
                        // over.
                        if (i > skipFromStart && buffer[i - 1] == 13)
                        {
                            i--;
                        }
                        lastNewLinePositionInNewBatch = i - 1;
                    }
                    else if (i == skipFromStart && !searchInProgress)
                    {
                        // a UTF-8 byte order mark that opens the file is not part of its first line
                        var bomLength = lastNewLinePositionInNewBatch - i >= 2 && buffer[i] == 0xEF && buffer[i + 1] == 0xBB && buffer[i + 2] == 0xBF ? 3 : 0;
                        // The first line has no break before it, so its length also counts the
                        // byte at i.
                        var readLength = lastNewLinePositionInNewBatch - i + 1 - bomLength;
                        read = Encoding.Default.GetString(buffer, i + bomLength, readLength);
                    }
                    else
                    {
                        continue;
                    }

                    if (string.IsNullOrWhiteSpace(read))
                    {
                        continue;
                    }
                    Match headerMatch = GetHeaderLineMatch(read);
                    if (headerMatch.Success)
                    {
                        // Splitting the matched header on brackets gives, in order, the date-time,
                        // level, thread-and-request pair and account.
                        var data = headerMatch.Value.Split(new[] { '[', ']' }, StringSplitOptions.RemoveEmptyEntries);
                        var header = ParseHeader(data[0].Trim(), data[1], data[2], data[3], "");
                        if (minLevel <= header.Level && (accountId == Guid.Empty || accountId == header.AccountId))
                        {
                            // Skips the single character that follows the header.
                            var messageFirstLine = read.Substring(headerMatch.Length + 1);
                            // partialLines were gathered bottom-up, so AppendMessageLines reverses
                            // them and joins them with CRLF.
                            header.Message = AppendMessageLines(messageFirstLine, partialLines);
                            result.Add(header);
                            if (result.Count >= maxLogsCount)
                            {
                                searchInProgress = false;
                                break;
                            }
                        }
                        // Continuation lines are reset after every header, including one the
                        // filters rejected, so they never drift to an earlier record. Lines above
                        // the oldest header reached are dropped.
                        partialLines = new List<string>();
                    }
                    else
                    {
                        partialLines.Add(read);
                    }
                }
                
                if (searchInProgress)
                {
                    // No line break in the whole chunk means one line is longer than the buffer,
                    // so the buffer doubles. For example, a 5000-byte line carries 4096 bytes into
                    // an 8192-byte buffer, and 4096 more are read.
                    if (lastNewLinePositionInNewBatch == newLinePosition)
                    {
                        bufferSize *= 2;
                    }
                    // Everything from the buffer start through the oldest unfinished line is kept
                    // for the next pass. Lines are therefore decoded only once they are whole, and
                    // multi-byte characters are never split.
                    skipFromCurrentOffsetBack = lastNewLinePositionInNewBatch + 1;
                    buffer = GetNewBufferAfterRead(buffer, bufferSize, skipFromCurrentOffsetBack);
                }
            }

            return result;
        }

        private static byte[] GetNewBufferAfterRead(byte[] oldBuffer, int bufferSize, int fromPreviousBufferLength)
        {
            var buffer = new byte[bufferSize];
            var offset = bufferSize - fromPreviousBufferLength;
            // The carried bytes go to the end of the new buffer, leaving the front free for the
            // next older chunk.
            Array.Copy(oldBuffer, 0, buffer, offset, fromPreviousBufferLength);
            return buffer;
        }

        private static string AppendMessageLines(string messageFirstLine, List<String> lines)
        {
            var message = messageFirstLine;
            if (lines.Any())
            {
                lines.Reverse();
                message = message + "\r\n" + String.Join("\r\n", lines);
            }

            return message;
        }

        private static LogRecord ParseHeader(string dateTime, string level, string requestId, string accountId, string message = "")
        {
            // Level names match case-insensitively, so WARN parses as LogLevel.Warn. A (null)
            // account becomes a null AccountId.
            LogRecord record = new LogRecord
            {
                DateTime = DateTime.ParseExact(dateTime, "yyyy-MM-dd HH:mm:ss,fff", CultureInfo.InvariantCulture),
                Level = (LogLevel)Enum.Parse(typeof(LogLevel), level, true),
                AccountId = accountId != "(null)" ? new Guid(accountId) : (Guid?)null,
                Message = message
            };
            if (requestId != "(null)")
            {
                var r = requestId.Split(' ');
                // A pair such as 12 34 gives ThreadId 12 and RequestId 34.
                record.ThreadId = int.Parse(r[0]);
                record.RequestId = int.Parse(r[1]);
            }
            else
            {
                record.ThreadId = null;
                record.RequestId = null;
            }
            
            return record;
        }

        private static Match GetHeaderLineMatch(string line)
        {
            // Matches only at the line start: a date-time with milliseconds, then [level][thread
            // request or (null)][account GUID or (null)], in any letter case.
            Regex regex = new Regex(@"^\d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2},\d{3} \[(TRACE|DEBUG|INFO|WARN|ERROR|FATAL)\]\[([0-9]+ [0-9]+|\(null\))\]\[([0-9a-f]{8}\-([0-9a-f]{4}\-){3}[0-9a-f]{12}|\(null\))\]", RegexOptions.IgnoreCase);
            return regex.Match(line);
        }
    }
}
