/*
 * Provides helpers over the default log4net repository. One finds the folder of the root logger's
 * file appender. The other pushes the buffered text of file-writing appenders to disk, reaching
 * non-public members by reflection and holding each appender's stream lock while flushing.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using log4net;
using log4net.Appender;
using log4net.Repository.Hierarchy;
using log4net.Util;

namespace Brisalia.Commons.Diagnostics
{
    public class Log4NetUtils : ILogLibraryUtils
    {
        public string GetFolderPath()
        {
            var repository = (Hierarchy)LogManager.GetRepository();
            
            // Only appenders attached directly to the root logger are searched, and the first
            // FileAppender wins.
            FileAppender fileAppender = repository.Root.Appenders.OfType<FileAppender>().FirstOrDefault();
            if (fileAppender == null)
            {
                throw new FileNotFoundException("Log directory has not been found in config file. Check if you have file appender configured.");
            }
            // Returns the directory part of the appender's file, so logs/app.log gives logs.
            return Path.GetDirectoryName(fileAppender.File);
        }

        public void ForceBuffersFlush()
        {
            var repository = LogManager.GetRepository();
            foreach (var appender in repository.GetAppenders())
            {
                // An appender is skipped without flushing if it lacks a non-public QuietWriter
                // property, or if its direct base class lacks a non-public m_stream field.
                var quietWriter = appender.GetType().GetProperty("QuietWriter", BindingFlags.NonPublic | BindingFlags.Instance);
                if (quietWriter != null)
                {
                    var m_streamField = appender.GetType().BaseType.GetField("m_stream", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (m_streamField != null)
                    {
                        var m_stream = m_streamField.GetValue(appender);
                        // When the lock cannot be taken, the appender is left unflushed and no
                        // release is attempted.
                        if (!LockStream(m_stream))
                        {
                            continue;
                        }
                        try
                        {
                            ((QuietTextWriter)quietWriter.GetValue(appender)).Flush();
                        }
                        finally
                        {
                            // Runs only after a successful AcquireLock, so each acquire is paired
                            // with one release even if Flush throws.
                            ReleaseLockStream(m_stream);
                        }
                    }
                }
            }
        }

        private static void ReleaseLockStream(object stream)
        {
            var releaseLock = stream.GetType().GetMethod("ReleaseLock");
            releaseLock.Invoke(stream, new object[0]);
        }
        
        // gives up after about a second: a file that the locking model cannot open stays unflushed
        private static bool LockStream(object stream)
        {
            var acquireLock = stream.GetType().GetMethod("AcquireLock");
            bool locked;
            // Allows 100 attempts, each failed one followed by a 10 ms sleep.
            var tries = 100;
            do
            {
                locked = (bool) acquireLock.Invoke(stream, new object[0]);
                if (!locked)
                {
                    Thread.Sleep(10);
                }
            } while (!locked && --tries > 0);
            return locked;
        }
    }
}
