using System;
using Brisalia.Commons;

namespace Brisalia.Commons.Config
{
	public static class AppRunMode
	{
		public static RunMode Get(IPropertiesProvider propertiesProvider)
		{
			var watch = propertiesProvider.GetProperty("watchdog");
			// Watchdog takes priority over both other modes; the match is case-sensitive, so
			// "True" does not select it.
			if (string.Equals("true", watch))
			{
				return RunMode.Watchdog;
			}

			if (!Environment.UserInteractive)
			{
				return RunMode.Service;
			}

			return RunMode.Console;
		}
	}
}
