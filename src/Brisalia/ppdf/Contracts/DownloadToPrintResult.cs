/*
 * Result of a print download: whether printing is allowed, a message for the caller, and the path
 * of the file.
 */
using Brisalia.Commons.Security;
using Brisalia.ppdf.Contracts;

namespace Brisalia.ppdf.Contracts
{
    public class DownloadToPrintResult
    {
        public bool AllowPrint { get; set; }
        public string Message { get; set; }

        public string FilePath { get; set; }
    }
}
