/*
 * Pairs a file's path with the file name to present.
 */
namespace Brisalia.ppdf.Contracts
{
    public class DownloadInfo
    {
        public string FilePath { get; set; }
        public string FileName { get; set; }
    }
}
