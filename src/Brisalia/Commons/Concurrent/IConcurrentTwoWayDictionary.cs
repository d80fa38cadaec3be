/*
 * Maps keys to values and values back to keys, so entries can be found or removed from either
 * side.
 */
using System.Collections.Concurrent;

namespace Brisalia.Commons.Concurrent
{
    public interface IConcurrentTwoWayDictionary<TKey, TValue>
    {
        bool TryAdd(TKey key, TValue value);
        TValue AddOrUpdate(TKey key, TValue value);
        bool TryRemoveByKey(TKey key);
        bool TryRemoveByValue(TValue value);
        bool TryGetValueByKey(TKey key, out TValue value);
        bool TryGetKeyByValue(TValue value, out TKey key);
    }
}
