using System;

namespace Brisalia.Auth.Contracts
{
    /// <summary>
    /// WebViewer features a DRM policy switches off (the former WebViewer__Disable* policy settings).
    /// </summary>
    [Flags]
    public enum WebViewerFeature : long
    {
        /// <summary>
        /// Flags stored in a long; bits combine, so DisableSearch | DisableRotations is 10.
        /// </summary>
        None = 0,
        DisableBookmarks = 1L << 0,
        DisableSearch = 1L << 1,
        DisablePageRangePrint = 1L << 2,
        DisableRotations = 1L << 3
    }
}
