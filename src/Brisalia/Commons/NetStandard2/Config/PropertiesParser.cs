/*
 * Reads raw strings from an IPropertiesProvider and turns them into typed values. GetValue is the
 * shared base: every typed getter calls it first, so its rules for missing, blank and default
 * values apply to all of them. A null from the provider counts as missing. Failures surface as
 * KeyNotFoundException or as the exception thrown by the parse call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;

namespace Brisalia.Commons.NetStandard2.Config {
	public class PropertiesParser {
		private readonly IPropertiesProvider _propertiesProvider;

		public PropertiesParser(IPropertiesProvider propertiesProvider) {
			_propertiesProvider = propertiesProvider;
		}

		/// <summary>
		/// get value of key
		/// </summary>
		/// <param name="key"></param>
		/// <param name="defaultValue">default value, when missing</param>
		/// <param name="trim">chars to be trimmed</param>
		/// <param name="throwWhenNotPresent">flag to throw exception when missing or empty</param>
		/// <returns>the value of the key</returns>
		/// <exception cref="KeyNotFoundException"></exception>
		public string GetValue(string key, string defaultValue = null, char[] trim = null,
			bool throwWhenNotPresent = false) {
			// A null from the provider means the key is missing; an empty string is handled
			// further down.
			var value = _propertiesProvider.GetProperty(key);
			if (value == null) {
				if (throwWhenNotPresent) {
					throw new KeyNotFoundException(key + " not found in config file");
				}

				return defaultValue;
			}

			// Surrounding whitespace is removed first, then the given chars only from the end,
			// e.g. "  /api/ " with trim ['/'] gives "/api".
			value = value.Trim();
			if (trim != null && trim.Length > 0) {
				value = value.TrimEnd(trim);
			}

			// A value that is blank after trimming is treated like a missing one.
			if (string.IsNullOrEmpty(value)) {
				if (throwWhenNotPresent) {
					throw new KeyNotFoundException(key + " not found in config file");
				}

				value = defaultValue;
			}

			return value;
		}

		public T GetJsonValue<T>(string key, T defaultValue = default(T), bool throwWhenNotPresent = false) {
			// No string default is passed, so a missing key yields the typed defaultValue instead
			// of being parsed.
			var value = GetValue(key, null, null, throwWhenNotPresent);
			if (value == null) {
				return defaultValue;
			}

			try {
				return JsonConvert.DeserializeObject<T>(value);
			}
			catch (Exception e) {
				// Any parse failure is rethrown as KeyNotFoundException, with the original as
				// inner exception.
				throw new KeyNotFoundException(key + " is expected to be an json object", e);
			}
		}

		public List<string> GetValueList(string key, bool throwWhenEmpty = false, char separator = ',',
			Func<string, string> normalizeFunc = null) {
			// With throwWhenEmpty, a missing key throws here, before any splitting.
			var value = GetValue(key, throwWhenNotPresent: throwWhenEmpty);
			var resultList = new List<string>();

			if (value != null) {
				// Entries are trimmed and blanks dropped both before and after normalizeFunc, e.g.
				// "a, ,b" gives ["a","b"].
				var split = value.Split(separator);
				foreach (var s in split) {
					var trimmed = s.Trim();
					if (!string.IsNullOrEmpty(trimmed)) {
						if (normalizeFunc != null) {
							trimmed = normalizeFunc(trimmed);
						}

						if (!string.IsNullOrEmpty(trimmed)) {
							resultList.Add(trimmed);
						}
					}
				}
			}

			if (throwWhenEmpty && resultList.Count == 0) {
				throw new KeyNotFoundException(key + " empty list is not allowed");
			}

			return resultList;
		}

		public bool GetBooleanValue(string key, bool defaultValue = false) {
			var value = GetValue(key);
			// Only the exact lowercase text matches; "True" or "1" fall through to defaultValue.
			if ("true" == value) {
				return true;
			}

			if ("false" == value) {
				return false;
			}


			return defaultValue;
		}

		public int GetIntValue(string key, int defaultValue = 0) {
			var value = GetValue(key);
			if (value == null) {
				return defaultValue;
			}

			// Non-numeric text throws instead of falling back to defaultValue.
			return int.Parse(value);
		}

		public double GetDoubleValue(string key, double defaultValue = 0) {
			var value = GetValue(key);
			if (value == null) {
				return defaultValue;
			}

			// Invariant culture means "1.5" always parses as one and a half.
			return double.Parse(value, CultureInfo.InvariantCulture);
		}

		public long GetLongValue(string key, long defaultValue = 0) {
			var value = GetValue(key);
			if (value != null) {
				return long.Parse(value);
			}

			return defaultValue;
		}

		public Uri GetUriValue(string key, string defaultValue = null, bool throwWhenNotPresent = false) {
			// defaultValue is a string, so it goes through the same Uri parsing as a configured
			// value.
			var value = GetValue(key, defaultValue, throwWhenNotPresent: throwWhenNotPresent);
			if (value != null) {
				return new Uri(value);
			}

			return null;
		}
	}
}
