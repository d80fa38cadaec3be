/*
 * Request to download a document for printing. It names the account, document and reader, and
 * carries the caller's request metadata, an authenticated token, extension data, a unique copy id
 * and a read-only map of tokens.
 */
namespace Brisalia.WebViewer.Contracts
{
    using System.Collections.Generic;

    public class DownloadToPrintRequest
    {
        public RequestMetadata ReaderRequestMetadata { get; set; }

        public string ExternalAccountKey { get; set; }

        public string ExternalDocumentKey { get; set; }

        public string ExternalReaderKey { get; set; }

        public string ReaderName { get; set; }

        public string AuthenticatedToken { get; set; }

        public string ExtensionData { get; set; }

        public string UniqueDocCopyId { get; set; }

        public IReadOnlyDictionary<string, string> Tokens { get; set; }
    }
}
