/*
 * Replaces every occurrence of a literal text regardless of case. The search is regex-escaped and
 * dollar signs in the replacement are doubled, so "$1" is inserted as written.
 */
using System.Text.RegularExpressions;

namespace Brisalia.Commons.StringExtensions
{
    public static class StringExtensions
    {
        public static string ReplaceCaseInsensitive(this string input, string search, string replacement)
        {
            return Regex.Replace(
                input,
                Regex.Escape(search),
                replacement.Replace("$", "$$"),
                RegexOptions.IgnoreCase
            );
        }
    }
}
