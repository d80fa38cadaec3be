/*
 * Pairs a zip download URL with a URL for checking its status.
 */
using System;

namespace Brisalia.ppdf.Contracts
{
    public class ZipDownloadLink
    {
        public Uri DownloadUrl;
        public Uri StatusUrl;
    }
}
