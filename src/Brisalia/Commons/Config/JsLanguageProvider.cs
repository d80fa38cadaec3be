/*
 * Collects localization strings into a flat map from dotted JSON paths to text. The map is filled
 * from dictionaries or from a JavaScript file calling addMessages or addToLocalization with a
 * two-letter language key and a JSON object. The first language key seen sticks, and later sources
 * must match it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;

namespace Brisalia.Commons.Config
{
	public class JsLanguageProvider
	{
		public string LanguageKey { get; private set; }

		public void ExpandFromDictionary(Dictionary<string, string> source, string languageKey = null)
		{
			if (LanguageKey == null)
			{
				LanguageKey = languageKey;
			}
			if (languageKey != null && LanguageKey != languageKey)
			{
				throw new FormatException(GetType()?.ToString() + " language keys do not match");
			}

			foreach (var keyValue in source)
			{
				_library.Add(keyValue.Key, keyValue.Value);
			}
		}

		public void ExpandFromJs(StreamReader sr, bool ignoreLanguageKey = false)
		{
			var all = sr.ReadToEnd();
			// remove all white spaces, new lines and tabs (outside of strings)
			all = Regex.Replace(all, @"""(?:[^""\\]|\\.)*""|\s", match => match.Value[0] == '"' ? match.Value : "");
			var iMsg = all.IndexOf("addMessages(\"");
			if (iMsg == -1)
			{
				// addToLocalization(" is 19 characters and addMessages(" is 13, so shifting by 6
				// lets the offsets below serve both.
				iMsg = all.IndexOf("addToLocalization(\"") + 6;
			}
			var iEnd = all.LastIndexOf(")");
			var langKey = all.Substring(iMsg + 13, 2);

			if (LanguageKey == null)
			{
				LanguageKey = langKey;
			}
			if (LanguageKey != langKey  && !ignoreLanguageKey)
			{
				throw new FormatException("sr language keys do not match");
			}

			// Example: addMessages("en",{"a":{"b":"x"}}) gives key "en" at +13, and the JSON
			// {"a":{"b":"x"}} starts at +17, past the quote and comma, and runs up to the last
			// ')'.
			all = all.Substring(iMsg + 17, (iEnd - iMsg - 17));

			var o = JsonConvert.DeserializeObject<JObject>(all);

			AddToDictionaryIni(o);
		}

		public string GetAsJsWithLanguageKey()
		{
			return $"(\"{LanguageKey}\"," + GetAsJson() + ")";
		}

		public string GetAsJson()
		{
			return JsonConvert.SerializeObject(_library);
		}

		public Dictionary<string, string> ToDictionary()
		{
			return new Dictionary<string, string>(_library);
		}

		private void AddToDictionaryIni(JObject JObject)
		{
			foreach (var property in JObject)
			{
				AnalyzeJToken(property.Value);
			}
		}

		private void AddToDictionary(JToken JToken)
		{
			foreach (var jToken in JToken.Children())
			{
				AnalyzeJToken(jToken);
			}
		}

		private void AnalyzeJToken(JToken JToken)
		{
			if (JToken is JValue jValue)
			{
				// Leaves are stored under their JSON path, such as "a.b"; a path already present
				// makes Add throw.
				_library.Add(JToken.Path, jValue.Value?.ToString());
			}
			else
			{
				AddToDictionary(JToken);
			}
		}

		private readonly Dictionary<string, string> _library = new Dictionary<string, string>();
	}
}
