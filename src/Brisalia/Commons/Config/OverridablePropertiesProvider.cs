/*
 * Wraps a properties provider so that a missing dotted key falls back to shorter keys, dropping
 * one leading segment per try.
 */
using System;
using System.Collections.Generic;

namespace Brisalia.Commons.Config
{
	public class OverridablePropertiesProvider : IPropertiesProvider, Brisalia.Commons.NetStandard2.Config.IPropertiesProvider
	{
		private readonly IPropertiesProvider _propertiesProvider;

		public OverridablePropertiesProvider(IPropertiesProvider propertiesProvider)
		{
			_propertiesProvider = propertiesProvider;
		}

		public string GetProperty(string key)
		{
			string value;
			// Example: "svc.db.host" tries "svc.db.host", then "db.host", then "host", then
			// returns null; a key ending in a dot stops at the empty remainder.
			while ((value = _propertiesProvider.GetProperty(key: key)) == null)
			{
				var firstDotIndex = key.IndexOf('.');
				if (firstDotIndex == -1 || string.IsNullOrEmpty(key = key.Substring(firstDotIndex + 1)))
				{
					return null;
				}
			}

			return value;
		}

		public IEnumerable<string> Keys => _propertiesProvider.Keys;
	}
}
