/*
 * Pairs an open file stream with the file name it should carry.
 */
using System.IO;

namespace Brisalia.ppdf.Contracts
{
    public class DownloadFile
    {
        public Stream File { get; set; }
        public string FileName { get; set; }
    }
}
