/*
 * Copy keeps the source's comparer, so a case-insensitive dictionary stays case-insensitive;
 * ToObject maps the keys onto T's properties through a JSON round trip.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Brisalia.Commons
{
    public static class DictionaryExtensions
    {
        public static Dictionary<string, string> Copy(this Dictionary<string, string> dictionary)
        {
            return new Dictionary<string, string>(dictionary, dictionary.Comparer);
        }

        public static T ToObject<T>(this Dictionary<string, string> dictionary)
        {
            return JObject.FromObject(dictionary).ToObject<T>();
        }
    }
}
