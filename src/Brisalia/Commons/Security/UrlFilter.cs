/*
 * Reports whether a URL matches any configured pattern; with the default empty list, no URL is
 * filtered.
 */
using System.Collections.Generic;
using System.Linq;

namespace Brisalia.Commons.Security
{
    public class UrlFilter : IUrlFilter
    {
        public bool IsFilteredUrl(string url) => FilteredUrls.Any(pattern => PatternMatcher.IsUrlMatch(pattern, url));
        public IEnumerable<string> FilteredUrls { get; set; } = Enumerable.Empty<string>();
    }
}
