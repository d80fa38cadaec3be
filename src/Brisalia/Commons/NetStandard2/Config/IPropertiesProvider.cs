/*
 * Contract for a key-to-string lookup, which PropertiesParser reads and converts into typed
 * values.
 */
using System.Collections.Generic;

namespace Brisalia.Commons.NetStandard2.Config {
	public interface IPropertiesProvider {
		string GetProperty(string key);
		IEnumerable<string> Keys { get; }
	}
}
