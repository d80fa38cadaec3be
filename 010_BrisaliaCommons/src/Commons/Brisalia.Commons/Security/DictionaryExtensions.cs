using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Brisalia.Commons.Security
{
    public static class DictionaryExtensions
    {
        public static T ToObject<T>(this Dictionary<string, string> dictionary)
        {
            return JObject.FromObject(dictionary).ToObject<T>();
        }
    }
}
