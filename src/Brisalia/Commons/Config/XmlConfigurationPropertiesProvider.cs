/*
 * Reads settings from a .NET XML configuration document, looking a key up first among connection
 * strings and then among appSettings entries.
 */
using System.Collections.Generic;
using System.Xml;

namespace Brisalia.Commons.Config
{
	public class XmlConfigurationPropertiesProvider : IPropertiesProvider, Brisalia.Commons.NetStandard2.Config.IPropertiesProvider
	{
		private readonly XmlDocument _properties;

		public XmlConfigurationPropertiesProvider(XmlDocument properties)
		{
			_properties = properties;
		}

		public string GetProperty(string key)
		{
			// search for connectionStrings first
			var node = _properties.SelectSingleNode(xpath: $"/configuration/connectionStrings/add[@name='{key}']/@connectionString");
			if (node != null)
			{
				return node.Value;
			}

			// and after appSettings...
			node = _properties.SelectSingleNode(xpath: $"/configuration/appSettings/add[@key='{key}']/@value");
			if (node != null)
			{
				return node.Value;
			}

			return null;
		}

		/// <summary>
		/// Keys come from ToDictionary, so they list appSettings keys only, not connection string
		/// names.
		/// </summary>
		public IEnumerable<string> Keys => ToDictionary().Keys;

		public Dictionary<string, string> ToDictionary()
		{
			var properties = new Dictionary<string, string>();

			var settingXmlNodes = _properties.SelectSingleNode(xpath: "/configuration/appSettings")?.ChildNodes;

			if (settingXmlNodes != null)
			{
				// Children lacking a key or value attribute are skipped, and nodes such as
				// comments have no attributes at all; a repeated key makes Add throw.
				foreach (XmlNode node in settingXmlNodes)
				{
					var xmlAttributeKey = node.Attributes?["key"];
					if (xmlAttributeKey != null)
					{
						var key = xmlAttributeKey.Value;

						var xmlAttributeValue = node.Attributes?["value"];
						if (xmlAttributeValue != null)
						{
							var value = xmlAttributeValue.Value;
							properties.Add(key, value);
						}
					}
				}
			}

			return properties;
		}
	}
}
