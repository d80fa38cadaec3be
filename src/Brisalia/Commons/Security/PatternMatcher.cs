using System;
using System.Collections.Generic;
using System.Linq;

namespace Brisalia.Commons.Security
{
    /// <summary>
    /// Matches URL patterns that use '*' as a wildcard, ignoring case.
    /// </summary>
    public class PatternMatcher
    {
        public static bool IsUrlMatch(string pattern, string url)
        {
            if (pattern == "*")
            {
                return true;
            }

            var parts = pattern.Split('*');
            var lastIndex = 0;

            // A pattern without '*' must equal the whole url. That comparison uses the current
            // culture, unlike the invariant searches below.
            if (parts.Length == 1)
            {
                return string.Equals(pattern, url, StringComparison.CurrentCultureIgnoreCase);
            }

            for (var i = 0; i < parts.Length; i++)
            {
                var part = parts[i];
                // Empty parts come from a leading, trailing or doubled '*' and consume nothing.
                if (part != string.Empty)
                {
                    // the last part, when no '*' follows it, is bound to the end of the url: take its last place there
                    var index = i == parts.Length - 1
                        ? url.LastIndexOf(part, StringComparison.InvariantCultureIgnoreCase)
                        : url.IndexOf(part, lastIndex, StringComparison.InvariantCultureIgnoreCase);

                    // only the first part, when no '*' precedes it, is bound to the start of the url
                    if (index < lastIndex || (lastIndex == 0 && parts[0] != string.Empty && index != 0))
                    {
                        return false;
                    }

                    lastIndex = index + part.Length;
                }
            }

            // A trailing '*' lets the url run on past the last part. Otherwise the last part must
            // end the url.
            return parts.Last() == string.Empty || lastIndex == url.Length;
        }

        /// <summary>
        /// methodPattern is "*" or a comma list such as "GET,POST", compared ignoring case. Entries
        /// are not trimmed, so spaces count as part of a method.
        /// </summary>
        public static bool IsMethodMatch(string methodPattern, string method)
        {
            if (methodPattern == "*")
            {
                return true;
            }

            var parts = methodPattern.Split(',');
            foreach (var part in parts)
            {
                if (string.Compare(part, method, true) == 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The first pattern matching both method and url wins. An empty list matches nothing.
        /// </summary>
        public static bool ContainsMethodAndUrlMatch(List<string> patternList, AuthorizationRequest request)
        {
            foreach (var pattern in patternList)
            {
                var urlPattern = pattern;
                if (CheckAndStripHttpMethod(request.HttpMethod, ref urlPattern) && IsUrlMatch(urlPattern, request.Url))
                {
                    return true;
                }
            }

            return false;
        }

        private static bool CheckAndStripHttpMethod(string method, ref string urlPattern)
        {
            urlPattern = urlPattern.Trim();
            var closingBracketPos = urlPattern.IndexOf(']');
            if (!urlPattern.StartsWith("[") || closingBracketPos == -1)
            {
                return true;
            }

            if (urlPattern.StartsWith("[*]"))
            {
                urlPattern = urlPattern.Substring(closingBracketPos + 1).Trim();
                return true;
            }

            var methods = urlPattern.Substring(1, closingBracketPos - 1).Split('|');
            urlPattern = urlPattern.Substring(closingBracketPos + 1).Trim();

            return methods.Any(m => m.Trim().Equals(method, StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
