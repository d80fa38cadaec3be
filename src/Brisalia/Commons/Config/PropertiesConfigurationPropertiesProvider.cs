/*
 * Parses key=value text into a dictionary and serves lookups from it. Lines are trimmed, those
 * starting with '#' or lacking '=' are skipped, and a later duplicate key wins. Values may be
 * quoted and, on request, have backslash escapes decoded; WriteProperties writes the pairs back
 * one per line.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Brisalia.Commons.Config
{
	public class PropertiesConfigurationPropertiesProvider : IPropertiesProvider, Brisalia.Commons.NetStandard2.Config.IPropertiesProvider
	{
		public static PropertiesConfigurationPropertiesProvider FromFile(string filePath, bool parseEscapeChars = false)
		{
			using (var fileStream = File.OpenRead(filePath))
			{
				return FromPropertiesStream(fileStream, parseEscapeChars);
			}
		}

		public static PropertiesConfigurationPropertiesProvider FromPropertiesStream(Stream stream, bool parseEscapeChars = false)
		{
			var properties = new Dictionary<string, string>();
			// Disposing the reader also closes the given stream.
			using (var streamReader = new StreamReader(stream, Encoding.UTF8, detectEncodingFromByteOrderMarks: false))
			{
				string line;
				while ((line = streamReader.ReadLine()) != null)
				{
					var text = line.Trim();
					if (!text.StartsWith("#"))
					{
						var indexAssignment = text.IndexOf('=');
						if (indexAssignment != -1)
						{
							var key = text.Substring(startIndex: 0, length: indexAssignment).Trim();
							// "key=" gives an empty value with no further parsing; anything else
							// goes through quote stripping and optional escape decoding.
							var value = indexAssignment == text.Length - 1 ? string.Empty : GetValue(valueText: text.Substring(startIndex: indexAssignment + 1), parseEscapeChars: parseEscapeChars);

							properties[key] = value;
						}
					}
				}

				return new PropertiesConfigurationPropertiesProvider(properties);
			}
		}

		public static void WriteProperties(Stream stream, PropertiesConfigurationPropertiesProvider propertiesProvider)
		{
			var properties = propertiesProvider._properties;
			// The writer is flushed but not disposed, so the stream stays open for the caller;
			// values are written as stored, without quotes or escapes.
			var streamWriter = new StreamWriter(stream);

			foreach (var keyValuePair in properties)
			{
				streamWriter.WriteLine(keyValuePair.Key + " = " + keyValuePair.Value);
			}
			streamWriter.Flush();
		}

		private static string GetValue(string valueText, bool parseEscapeChars)
		{
			// Quotes are removed before escapes are decoded, so a quoted "a\"b" becomes a\"b after
			// unquoting and a"b after decoding.
			return parseEscapeChars ? GetEscapeSequenceParsedString(GetValue(valueText)) : GetValue(valueText);
		}

		private static string GetValue(string valueText)
		{
			var value = string.Empty;
			valueText = valueText.Trim();

			if (string.IsNullOrEmpty(valueText))
			{
				return value;
			}

			var firstChar = valueText.First();
			var lastChar = valueText.Last();
			// Only a value that starts and ends with the same quote is unquoted; a lone quote
			// character gives an empty string.
			if (firstChar == '"' && lastChar == '"')
			{
				return GetFencedString(text: valueText, quote: '"');
			}

			if (firstChar == '\'' && lastChar == '\'')
			{
				return GetFencedString(text: valueText, quote: '\'');
			}

			return valueText;
		}

		private static string GetFencedString(string text, char quote)
		{
			// Takes everything between the first and last quote, so inner quotes stay: 'it's'
			// gives it's.
			var indexStart = text.IndexOf(quote) + 1;
			var indexEnd = text.LastIndexOf(quote) - 1;

			return indexStart <= indexEnd ? text.Substring(startIndex: indexStart, length: indexEnd - indexStart + 1) : string.Empty;
		}

		private static string GetEscapeSequenceParsedString(string text)
		{
			var stringBuilder = new StringBuilder(text.Length);

			var parsingEscapeSequence = false;

			foreach (var textChar in text)
			{
				if (!parsingEscapeSequence)
				{
					if (textChar == '\\')
					{
						parsingEscapeSequence = true;
					}
					else
					{
						stringBuilder.Append(textChar);
					}
				}
				else
				{
					switch (textChar)
					{
						case 'n':
							stringBuilder.Append('\n');
							break;

						case '"':
							stringBuilder.Append('"');
							break;

						case '\\':
							stringBuilder.Append('\\');
							break;

						case '0':
							stringBuilder.Append('\0');
							break;

						case 'a':
							stringBuilder.Append('\a');
							break;

						case 'b':
							stringBuilder.Append('\b');
							break;

						case 'f':
							stringBuilder.Append('\f');
							break;

						case 'r':
							stringBuilder.Append('\r');
							break;

						case 't':
							stringBuilder.Append('\t');
							break;

						case 'v':
							stringBuilder.Append('\v');
							break;

						// Unknown escapes keep their backslash, so \q stays \q; a backslash at the
						// very end is dropped, because the loop ends while waiting for the next
						// character.
						default:
							stringBuilder.Append('\\');
							stringBuilder.Append(textChar);
							break;
					}

					parsingEscapeSequence = false;
				}
			}

			return stringBuilder.ToString();
		}

		private readonly Dictionary<string, string> _properties = new Dictionary<string, string>();

		public PropertiesConfigurationPropertiesProvider(Dictionary<string, string> properties)
		{
			// Keeps the caller's dictionary itself, not a copy, replacing the one from the field
			// initializer; ToDictionary returns a copy.
			_properties = properties;
		}

		public string GetProperty(string key)
		{
			_properties.TryGetValue(key, out string value);

			// A missing key yields null.
			return value;
		}

		public IEnumerable<string> Keys => _properties.Keys;

		public Dictionary<string, string> ToDictionary()
		{
			return new Dictionary<string, string>(_properties);
		}
	}
}
