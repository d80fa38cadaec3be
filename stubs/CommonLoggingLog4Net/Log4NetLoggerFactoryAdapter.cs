// Stands in for the Common.Logging.Log4Net adapter package (not served): a Common.Logging adapter that writes through log4net,
// configured like the package from the properties "configType" (FILE-WATCH) and "configFile" (a log4net XML file).
using System;
using System.IO;
using Common.Logging.Configuration;
using Common.Logging.Factory;
using log4net.Config;

namespace Common.Logging.Log4Net
{
    public class Log4NetLoggerFactoryAdapter : AbstractCachingLoggerFactoryAdapter
    {
        public Log4NetLoggerFactoryAdapter(NameValueCollection properties)
        {
            var configType = properties?["configType"]?.ToUpperInvariant();
            var configFile = properties?["configFile"];
            // In this stub only FILE-WATCH configures log4net, and any other configType leaves it
            // unconfigured; the Common.Logging.Log4Net package also handles other types, such as
            // FILE and INLINE.
            if (configType == "FILE-WATCH")
            {
                XmlConfigurator.ConfigureAndWatch(new FileInfo(configFile));
            }
        }

        protected override ILog CreateLogger(string name)
        {
            return new Log4NetLogger(log4net.LogManager.GetLogger(name));
        }
    }

    public class Log4NetLogger : AbstractLogger
    {
        private readonly log4net.ILog _log;

        public Log4NetLogger(log4net.ILog log)
        {
            _log = log;
        }

        public override bool IsTraceEnabled => _log.IsDebugEnabled;
        public override bool IsDebugEnabled => _log.IsDebugEnabled;
        public override bool IsInfoEnabled => _log.IsInfoEnabled;
        public override bool IsWarnEnabled => _log.IsWarnEnabled;
        public override bool IsErrorEnabled => _log.IsErrorEnabled;
        public override bool IsFatalEnabled => _log.IsFatalEnabled;

        protected override void WriteInternal(LogLevel level, object message, Exception exception)
        {
            switch (level)
            {
                case LogLevel.Trace:
                case LogLevel.Debug:
                    _log.Debug(message, exception);
                    break;
                case LogLevel.Info:
                    _log.Info(message, exception);
                    break;
                case LogLevel.Warn:
                    _log.Warn(message, exception);
                    break;
                case LogLevel.Error:
                    _log.Error(message, exception);
                    break;
                case LogLevel.Fatal:
                    _log.Fatal(message, exception);
                    break;
            }
        }
    }
}
