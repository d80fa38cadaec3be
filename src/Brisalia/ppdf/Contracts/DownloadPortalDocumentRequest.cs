/*
 * Request that names an account, a reader and a document by their external string keys rather than
 * by Guids.
 */
namespace Brisalia.ppdf.Contracts
{
    public class DownloadPortalDocumentRequest
    {
        public string ExternalAccountKey { get; set; }
        public string ExternalReaderKey { get; set; }
        public string ExternalDocumentKey { get; set; }
    }
}
