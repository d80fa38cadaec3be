/*
 * Adds fallback key names to another provider: when a key has no non-empty value, its mapped key
 * is read instead, one level only. Example: with db.url mapped to database.url, an empty db.url
 * returns the value of database.url. Keys is the union of the parent's keys and the mapping's
 * source keys.
 */
using System.Collections.Generic;
using System.Linq;

namespace Brisalia.Commons.Config
{
    public class MappedPropertiesProvider : IPropertiesProvider
    {
        private readonly Dictionary<string, string> _keys;
        private readonly IPropertiesProvider _parent;

        public MappedPropertiesProvider(IPropertiesProvider parent, Dictionary<string,string> keys)
        {
            _parent = parent;
            _keys = keys;
        }

        public string GetProperty(string key)
        {
            var value = _parent.GetProperty(key);
            if (string.IsNullOrEmpty(value))
            {
                if (_keys.TryGetValue(key, out var mappedKey))
                {
                    value = _parent.GetProperty(mappedKey);
                }
            }
            return value;
        }

        public IEnumerable<string> Keys
        {
            get
            {
                var keys = new HashSet<string>(_parent.Keys.ToList());
                foreach (var key in _keys.Keys)
                {
                    keys.Add(key);
                }
                return keys;
            }
        }
    }
}
