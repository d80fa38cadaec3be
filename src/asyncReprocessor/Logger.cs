/*
 * Writes timestamped lines to a new log file in a Logs folder beside the running assembly. The
 * file is created when the logger is constructed and closed by Dispose.
 */
using System;
using System.Diagnostics.Tracing;
using System.IO;
using System.Reflection;
using Brisalia.Commons.Config;
using PropertiesParser = Brisalia.Commons.Config.PropertiesParser;

namespace asyncReprocessor
{
    public class Logger : IDisposable
    {
        private readonly StreamWriter _stream;
        
        public Logger()
        {
            string pathString = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), @"Logs");

            if (!Directory.Exists(pathString))
            {
                Directory.CreateDirectory(pathString);
            }

            // The file name is the local start time to the second.
            _stream = File.CreateText(Path.Combine(pathString, $"{DateTime.Now:yyyy_MM_dd_HH_mm_ss}.log"));
        }

        public void LogLine(string message)
        {
            try
            {
                // Each line starts with local time to four fractional digits of a second.
                _stream.Write(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.ffff "));
                _stream.WriteLine(message);
            }
            catch
            {
                //ignore any exceptions or we are going to crash when running in background
            }
        }

        /// <summary>
        /// Text may sit buffered in the writer until this runs.
        /// </summary>
        public void Dispose()
        {
            _stream?.Dispose();
        }
    }
}
