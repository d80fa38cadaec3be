using System.Collections.Generic;

namespace Brisalia.Commons
{
    public static class DictionaryExtensions
    {
        public static Dictionary<string, string> Copy(this Dictionary<string, string> dictionary)
        {
            return new Dictionary<string, string>(dictionary, dictionary.Comparer);
        }
    }
}
