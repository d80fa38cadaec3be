/*
 * Removes MemoryCache entries whose keys start or end with a given string, by scanning all keys
 * and then removing the matches.
 */
using System.Collections.Generic;
using System.Runtime.Caching;

namespace Brisalia.Commons.Extensions
{
    public static class MemoryCacheExtensions
    {
        public static void RemoveStartingWith(this MemoryCache cache, string prefix)
        {
            cache.Remove(prefix, false, true);
        }

        public static void RemoveEndingWith(this MemoryCache cache, string postFix)
        {
            cache.Remove(postFix, true, false);
        }

        private static void Remove(this MemoryCache cache, string str, bool endsWith, bool startsWith)
        {
            // Keys are collected first and removed in a second pass, so the cache is not changed
            // while it is being enumerated.
            var removeKeys = new List<string>();
            foreach (var cacheKeyValue in cache)
            {
                var cacheStringKey = cacheKeyValue.Key;
                // An empty string matches every key, so passing one clears the whole cache.
                if (cacheStringKey != null && ((endsWith && cacheStringKey.EndsWith(str)) || (startsWith && cacheStringKey.StartsWith(str))))
                {
                    removeKeys.Add(cacheStringKey);
                }
            }

            foreach (var key in removeKeys)
            {
                cache.Remove(key);
            }
        }
    }
}
