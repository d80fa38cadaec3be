/*
 * Carries a request for one group's members: the group id, whether to include group info, paging,
 * sort fields, filter clauses as loose key/value maps, and an output format. SortDescriptors
 * implements IDictionary<string, int> over a non-generic OrderedDictionary. Enumeration therefore
 * returns sort fields in the order they were added, which a plain Dictionary does not guarantee.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Brisalia.Auth.Contracts
{
    public class GroupMembersRequest
    {
        public string Id { get; set; }
        public bool GroupInfo { get; set; }
        public Page Page { get; set; }
        public SortDescriptors Sort { get; set; }
        public IList<Dictionary<string, object>> Filter { get; set; }
        public string Format { get; set; }
    }

    public class SortDescriptors : IDictionary<string, int>
    {
        private readonly OrderedDictionary _dictionary = new OrderedDictionary();

	    public IEnumerator<KeyValuePair<string, int>> GetEnumerator()
	    {
		    foreach (System.Collections.DictionaryEntry e in _dictionary)
		    {
			    yield return new KeyValuePair<string, int>(
				    (string) e.Key,
				    (int) e.Value
			    );
		    }
	    }

	    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	    {
		    return GetEnumerator();
	    }

	    public void Add(KeyValuePair<string, int> item)
	    {
		    _dictionary.Add(item.Key, item.Value);
	    }

	    public void Clear()
	    {
		    _dictionary.Clear();
	    }

	    public bool Contains(KeyValuePair<string, int> item)
	    {
		    // This matches only when the key is present and its stored value equals item.Value.
		    // Remove(item) with the right key but a different value therefore removes nothing and
		    // returns false.
		    return _dictionary.Contains(item.Key) && (int) _dictionary[item.Key] == item.Value;
	    }

	    public void CopyTo(KeyValuePair<string, int>[] array, int arrayIndex)
	    {
		    foreach (var kvp in this)
		    {
				array[arrayIndex++] = kvp;
		    }
	    }

	    public bool Remove(KeyValuePair<string, int> item)
	    {
		    if (!Contains(item))
		    {
			    return false;
		    }
		    _dictionary.Remove(item.Key);
		    return true;
	    }

	    public int Count => _dictionary.Count;

	    public bool IsReadOnly => _dictionary.IsReadOnly;
	    public bool ContainsKey(string key)
	    {
		    return _dictionary.Contains(key);
	    }

	    /// <summary>
	    /// OrderedDictionary.Add throws ArgumentException for a key that is already present. The
	    /// indexer setter instead replaces the value and keeps its position.
	    /// </summary>
	    public void Add(string key, int value)
	    {
		    _dictionary.Add(key, value);
	    }

	    public bool Remove(string key)
	    {
		    if (!ContainsKey(key))
		    {
			    return false;
		    }
		    _dictionary.Remove(key);
		    return true;
	    }

	    public bool TryGetValue(string key, out int value)
	    {
		    if (_dictionary.Contains(key))
		    {
			    value = (int) _dictionary[key];
			    return true;
		    }

		    value = default;
		    return false;
	    }

	    public int this[string key]
	    {
		    // For a missing key, OrderedDictionary returns null. The as int? cast turns that into
		    // null, so the getter throws KeyNotFoundException.
		    get => (_dictionary[key] as int?) ?? throw new KeyNotFoundException();
		    set => _dictionary[key] = value;
	    }

	    public ICollection<string> Keys => System.Array.Empty<string>();
	    public ICollection<int> Values => System.Array.Empty<int>();
    }
}
