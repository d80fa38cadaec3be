/*
 * Holds a settable list of URLs and tells whether a given URL is filtered.
 */
using System.Collections.Generic;

namespace Brisalia.Commons.Security
{
    public interface IUrlFilter
    {
        IEnumerable<string> FilteredUrls { get; set; }
        bool IsFilteredUrl(string url);
    }
}
