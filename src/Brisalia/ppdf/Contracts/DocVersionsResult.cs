/*
 * Pairs a document with one page of its versions.
 */
using MessagePack;

namespace Brisalia.ppdf.Contracts
{
    public class DocVersionsResult
    {
        public Document Doc { get; set; }

        public PagedContract<Version> Versions;
    }
}
