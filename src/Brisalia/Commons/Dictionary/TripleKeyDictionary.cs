/*
 * Stores each item once in a list and keeps three dictionaries that map different kinds of key to
 * positions in that list, so an item can be found by any of its three keys. The public fields and
 * the parameterless constructor let MessagePack write and rebuild the whole structure. That
 * constructor leaves every field null until it is filled.
 */
using System;
using System.Collections.Generic;
using MessagePack;

namespace Brisalia.Commons.Dictionary
{
    [MessagePackObject]
    public class TripleKeyDictionary<K1, K2, K3, T> where T : class
    {
        [Key(0)]
        public Dictionary<K1, int> Index1;
        [Key(1)]
        public Dictionary<K2, int> Index2;
        [Key(2)]
        public Dictionary<K3, int> Index3;
        [Key(3)]
        public List<T> Data;

        public TripleKeyDictionary()
        {
            
        }
        
        public TripleKeyDictionary(List<T> data, Func<T, K1> key1Provider, Func<T, K2> key2Provider, Func<T, K3> key3Provider)
        {
            Index1 = new Dictionary<K1, int>(data.Count);
            Index2 = new Dictionary<K2, int>(data.Count);
            Index3 = new Dictionary<K3, int>(data.Count);
            Data = new List<T>(data.Count);

            foreach (T item in data)
            {
                var index = Data.Count;

                Data.Add(item);
                
                AddToDictionary(Index1, key1Provider, item, index);
                AddToDictionary(Index2, key2Provider, item, index);
                AddToDictionary(Index3, key3Provider, item, index);
            }
        }

        private static void AddToDictionary<Kx>(IDictionary<Kx, int> dictionary, Func<T, Kx> keyProvider, T item, int index)
        {
            Kx key = keyProvider(item);
            // An item whose key is null is stored in Data but not indexed under that key. With a
            // duplicate key, the later item's position overwrites the earlier one: two items with
            // K1 a at positions 0 and 1 leave Index1[a] = 1.
            if (key != null)
            {
                dictionary[key] = index;
            }
        }

        private T GetFromDictionary<Kx>(IDictionary<Kx, int> dictionary, Kx key)
        {
            int index;
            // Returns null when the key is not indexed.
            return dictionary.TryGetValue(key, out index) ? Data[index] : null;
        }
        
        public T GetByKey1(K1 key)
        {
            return GetFromDictionary(Index1, key);
        }
        public T GetByKey2(K2 key)
        {
            return GetFromDictionary(Index2, key);
        }
        public T GetByKey3(K3 key)
        {
            return GetFromDictionary(Index3, key);
        }

        public bool TryAdd(K1 key1, K2 key2, K3 key3, T value)
        {
            // All checks run before any insert, so a rejected call changes nothing. key1 and key2
            // must be new; key3 may be null, in which case it is not indexed.
            if (!Index1.ContainsKey(key1) && !Index2.ContainsKey(key2) && (key3 == null || !Index3.ContainsKey(key3)))
            {
                var index = Data.Count;
                
                Data.Add(value);
                
                Index1.Add(key1, index);
                Index2.Add(key2, index);
                if (key3 != null)
                {
                    Index3.Add(key3, index);
                }

                return true;
            }

            return false;
        }
    }
}
