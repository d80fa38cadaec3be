/*
 * Points Common.Logging at a logging.config file, taken from the given folder or else from the
 * executing assembly's folder, and returns false when neither has one.
 */
using System;
using System.IO;
using System.Reflection;

namespace Brisalia.Commons.Config
{
	public static class LoggingInitializer
	{
		private const string LOGGING_CONFIG_FILENAME = "logging.config";

		public static bool Configure<Log4NetLoggerFactoryAdapterType>(string directoryPath = null)
		{
			try
			{
				if (string.IsNullOrEmpty(directoryPath) || !File.Exists(Path.Combine(directoryPath, LOGGING_CONFIG_FILENAME)))
				{
					directoryPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
					if (!File.Exists(Path.Combine(directoryPath, LOGGING_CONFIG_FILENAME)))
					{
						return false;
					}
				}

				var loggingProperties = new Common.Logging.Configuration.NameValueCollection();
				loggingProperties.Add("configType", "FILE-WATCH");
				loggingProperties.Add("configFile", Path.Combine(directoryPath, LOGGING_CONFIG_FILENAME));

				// The adapter type needs a constructor taking the settings collection; without
				// one, MissingMethodException is turned into false, while other failures
				// propagate.
				Common.Logging.LogManager.Adapter = (Common.Logging.ILoggerFactoryAdapter)Activator.CreateInstance(typeof(Log4NetLoggerFactoryAdapterType), loggingProperties);

				return true;
			}
			catch (MissingMethodException)
			{
				return false;
			}
		}
	}
}
