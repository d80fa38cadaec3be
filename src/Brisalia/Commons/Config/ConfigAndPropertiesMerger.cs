/*
 * Reads properties-style text into an ordered list of lines that keeps comments, lets other
 * sources add or override keys, and writes it all back out. Each stored line carries a line
 * number, and WriteToStream starts a new output line only when that number changes, so a property
 * and its trailing comment come out together. Lookups use a key-to-property dictionary that shares
 * its objects with the line list, so updating a value changes what is written.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Brisalia.Commons.Config
{
	public class ConfigAndPropertiesMerger : IPropertiesProvider, Brisalia.Commons.NetStandard2.Config.IPropertiesProvider
	{
		/// <summary>
		/// Next line number to hand out; shared by comment lines, new properties and trailing
		/// comments.
		/// </summary>
		private int LineCount;

		public bool ExpandFromProperties(StreamReader sr, bool overrideExistingValues = true)
		{
			while (sr.Peek() >= 0)
			{
				var line = sr.ReadLine();

				if (IsCommentOrEmptyLine(line))
				{
					_lines.Add(new Comment(content: line, originalLineNumber: LineCount++));
				}
				else
				{
					Comment comment = null;

					// but after '=' sign there can be comment after '#' and there we do not have an error
					var commentIndex = line.IndexOf('#');
					if (commentIndex != -1)
					{
						// Example: "a = 1 # x" read when LineCount is 5 gives comment " # x" and
						// property "a" both numbered 5, so they are written as "a = 1 # x" on one
						// line.
						comment = new Comment(" " + line.Substring(commentIndex).Trim(), LineCount);
						line = line.Substring(0, commentIndex).Trim(); // get rid of comment for parsing
					}

					var index = line.IndexOf('=');
					if (index == -1)
					{
						// A line that is not blank, not a comment and has no '=' aborts the read;
						// lines read before it stay added.
						throw new FormatException("in sr is no '=' on every line");
					}
					var key = line.Substring(0, index).Trim();
					var value = line.Substring(index + 1).Trim();

					// With overrideExistingValues false, a key already present keeps its old value
					// and this line adds no property.
					AddProperty(key, value, overrideExistingValues);

					if (comment != null)
					{
						_lines.Add(comment);
						LineCount = comment.OriginalLineNumber + 1; // an updated property takes no new line: keep the next line off this comment
					}
				}
			}

			return true;  // success
		}

		public void Expand(IEnumerable<Tuple<string, string>> propertiesToAdd, bool overrideExistingValues = true)
		{
			foreach (var keyValue in propertiesToAdd)
			{
				// Properties from these sources get fresh line numbers, so each is written on its
				// own line after what is already held.
				AddProperty(keyValue.Item1, keyValue.Item2, overrideExistingValues);
			}
		}

		public void Expand(Dictionary<string, string> propertiesToAdd, bool overrideExistingValues = true)
		{
			foreach (var keyValue in propertiesToAdd)
			{
				AddProperty(keyValue.Key, keyValue.Value, overrideExistingValues);
			}
		}

		private void AddProperty(string key, string value, bool overrideExistingValues)
		{
			if (UpdateIfExists(key: key, value: value, overrideExistingValues: overrideExistingValues))
			{
				return;
			}

			var property = new Property(key: key, value: value, originalLineNumber: LineCount++);

			_lines.Add(property);
			_properties.Add(property.Key, property);
		}

		private bool UpdateIfExists(string key, string value, bool overrideExistingValues)
		{
			if (_properties.ContainsKey(key))
			{
				if (overrideExistingValues)
				{
					_properties[key].Value = value;
				}

				// Returns true even when not overriding, so AddProperty never adds the same key
				// twice to the dictionary.
				return true;
			}

			return false;
		}

		public void WriteToStream(StreamWriter sw)
		{
			if (_lines.Count == 0)
			{
				return;
			}

			// No separator is written before the first line or after the last, so the output has
			// no trailing newline.
			sw.Write(_lines[0].ContentAsString);

			for (var index = 1; index < _lines.Count; index += 1)
			{
				if (_lines[index - 1].OriginalLineNumber != _lines[index].OriginalLineNumber)
				{
					sw.Write("\n");
				}

				sw.Write(_lines[index].ContentAsString);
			}
		}

		public string GetProperty(string key)
		{
			return _properties.TryGetValue(key, out var property) ? property.Value : null;
		}

		public IEnumerable<string> Keys => _properties.Keys;

		public Dictionary<string, string> ToDictionary()
		{
			var dictionary = new Dictionary<string, string>();
			foreach (var keyValuePair in _properties)
			{
				dictionary.Add(keyValuePair.Key, keyValuePair.Value.Value);
			}
			return dictionary;
		}

		private static bool IsCommentOrEmptyLine(string line)
		{
			var lineAsTrimmedString = line.Trim();

			return lineAsTrimmedString.Length == 0 || lineAsTrimmedString[0] == '#';
		}

		private readonly Dictionary<string, Property> _properties = new Dictionary<string, Property>();
		private readonly List<ILine> _lines = new List<ILine>();

		private interface ILine
		{
			int OriginalLineNumber { get; set; }
			string ContentAsString { get; }
		}

		private class Comment : ILine
		{
			public Comment(string content, int originalLineNumber = int.MaxValue)
			{
				ContentAsString = content;
				OriginalLineNumber = originalLineNumber;
			}

			public int OriginalLineNumber { get; set; }

			public string ContentAsString { get; }
		}

		private class Property : ILine
		{
			public Property(string key, string value, int originalLineNumber = int.MaxValue)
			{
				Key = key;
				Value = value;
				OriginalLineNumber = originalLineNumber;
			}

			public string Key { get; }

			public string Value { get; set; }

			public int OriginalLineNumber { get; set; }

			public string ContentAsString => Key + " = " + _valueAsString;

			private string _valueAsString => Value == null ? string.Empty : Value;
		}
	}
}
