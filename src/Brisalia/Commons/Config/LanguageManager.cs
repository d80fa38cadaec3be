/*
 * Keeps one flat table of text entries under dotted keys. Callers merge in named groups with
 * ExpandFromDictionary and read entries back, either all of them or those under one key prefix.
 */
using System.Collections.Generic;

namespace Brisalia.Commons.Config
{
    class LanguageManager
    {
        Dictionary<string, string> _library = new Dictionary<string, string>();

        public LanguageManager() { }
        
        public void ExpandFromDictionary(string key, Dictionary<string, string> source)
        {
            foreach (var item in source)
            {
                // The group key and the entry key are joined with a dot, so "menu" plus "open"
                // gives "menu.open". Dictionary.Add throws on a key that already exists, so
                // merging the same group twice fails.
                _library.Add(key + "." + item.Key, item.Value);
            }
        }

        public Dictionary<string, string> ToDictionary(string keyBeginning=null)
        {
            if (keyBeginning == null)
            {
                return _library.Copy();
            }
            var ret = new Dictionary<string, string>();
            foreach (var item in _library)
            {
                // This is a plain prefix test, so "menu" also matches keys such as "menubar.x".
                if (item.Key.StartsWith(keyBeginning))
                {
                    ret.Add(item.Key, item.Value);
                }
            }
            return ret;
        }
    }
}
