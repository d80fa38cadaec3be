/*
 * Same one-to-one key/value map as the two-way dictionary, plus a third dictionary holding the UTC
 * time each key was last added or updated, so Clean can drop pairs older than a given age. Adds
 * and removals write to all three dictionaries, while lookups read only the forward and reverse
 * ones.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Brisalia.Commons.Concurrent
{
	public class DatedConcurrentTwoWayDictionary<TKey, TValue> : IConcurrentTwoWayDictionary<TKey, TValue>
	{
		public bool TryAdd(TKey key, TValue value)
		{
			if (!_dict.TryAdd(key, value))
			{
				return false;
			}
			if (!_dictR.TryAdd(value, key))
			{
				// the value belongs to another key: take the key back out
				_dict.TryRemove(key, out TValue _);
				return false;
			}
			// The pair is already in both maps here, so the result only reports whether the time
			// was recorded.
			return _dated.TryAdd(key, DateTime.UtcNow);
		}

		public TValue AddOrUpdate(TKey key, TValue value)
		{
			if (_dict.TryGetValue(key, out TValue existingValue))
			{
				_dictR.TryRemove(existingValue, out TKey _);
			}
			if (_dictR.TryGetValue(value, out TKey existingKey) && !EqualityComparer<TKey>.Default.Equals(existingKey, key))
			{
				_dict.TryRemove(existingKey, out TValue _);
				_dated.TryRemove(existingKey, out DateTime _);
			}
			// Re-adding an existing key refreshes its time, so age counts from the last update,
			// not the first add.
			_dated.AddOrUpdate(key, DateTime.UtcNow, (k, v) => DateTime.UtcNow);
			_dictR.AddOrUpdate(value, key, (k, v) => key);
			return _dict.AddOrUpdate(key, value, (k, v) => value);
		}

		public bool TryRemoveByKey(TKey key)
		{
			// Removal goes forward, reverse, then time, and stops at the first dictionary that
			// lacks the entry, returning false.
			return _dict.TryRemove(key, out TValue value) && _dictR.TryRemove(value, out TKey _) && _dated.TryRemove(key, out DateTime _);
		}

		public bool TryRemoveByValue(TValue value)
		{
			return _dictR.TryRemove(value, out TKey key) && _dict.TryRemove(key, out TValue _) && _dated.TryRemove(key, out DateTime _);
		}

		public bool TryGetValueByKey(TKey key, out TValue value)
		{
			return _dict.TryGetValue(key, out value);
		}

		public bool TryGetKeyByValue(TValue value, out TKey key)
		{
			return _dictR.TryGetValue(value, out key);
		}

		public void Clean(TimeSpan olderThan)
		{
			foreach (var entry in _dated)
			{
				// An entry qualifies once strictly more than olderThan has passed; enumerating a
				// ConcurrentDictionary while removing from it doesn't throw.
				if (DateTime.UtcNow - entry.Value > olderThan)
				{
					TryRemoveByKey(entry.Key);
				}
			}
		}

		private readonly ConcurrentDictionary<TKey, TValue> _dict = new ConcurrentDictionary<TKey, TValue>();
		private readonly ConcurrentDictionary<TKey, DateTime> _dated = new ConcurrentDictionary<TKey, DateTime>();
		private readonly ConcurrentDictionary<TValue, TKey> _dictR = new ConcurrentDictionary<TValue, TKey>();
	}
}
