/*
 * Holds up to three download addresses as public fields: plain, zip and PDF.
 */
using System;

namespace Brisalia.ppdf.Contracts
{
    public class DownloadLink
    {
        public Uri DownloadUrl;
        public Uri ZipDownloadUrl;
        public Uri PdfDownloadUrl;
    }
}
