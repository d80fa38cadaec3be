/*
 * Holds a download address, a status address and an expiry value; MessagePack writes the fields in
 * the order of their Key numbers.
 */
using MessagePack;

namespace Brisalia.ppdf.Contracts
{
    [MessagePackObject]
    public class DownloadStatusLink
    {
        [Key(0)]
        public string DownloadUrl;
        [Key(1)]
        public string StatusUrl;
        [Key(2)]
        public long ValidUntil;
    }
}
