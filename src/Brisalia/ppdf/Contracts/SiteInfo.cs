using System;

namespace Brisalia.ppdf.Contracts
{
    /// <summary>
    /// Server facts for clients: version, host, server clock, and the URLs of the API docs and the
    /// web viewer.
    /// </summary>
    public class SiteInfo
    {
        public string Version { get; set; }

        public string Host { get; set; }

        public System.DateTime ServerTime { get; set; }

        public string ApiDocUrl { get; set; }

        public string WebViewerUrl { get; set; }
    }
}
