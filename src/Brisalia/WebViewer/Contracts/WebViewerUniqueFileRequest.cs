using MessagePack;
using System.Collections.Generic;
using Brisalia.Commons.VBUS.Api;

namespace Brisalia.WebViewer.Contracts
{
    /// <summary>
    /// MessagePack serialises members by their integer Key, not by name. Keys 0 to 10 form the wire
    /// layout, so new members need new keys, and existing keys must not be renumbered or reused.
    /// </summary>
    [MessagePackObject]
    public class WebViewerUniqueFileRequest
    {
        /// <summary>
        /// The reader request metadata for a reader session.
        /// </summary>
        [Key(0)]
        public RequestMetadata ReaderRequestMetadata { get; set; }

        /// <summary>
        /// The external account key.  This is optional if the AccountId is supplied.  The request will fail if the external account key cannot be found.
        /// </summary>
        [Key(1)]
        public string ExternalAccountKey { get; set; }

        /// <summary>
        /// The external document key for this PDF.
        /// </summary>
        [Key(2)]
        public string ExternalDocumentKey { get; set; }

        /// <summary>
        /// The external reader key for this PDF.
        /// </summary>
        [Key(3)]
        public string ExternalReaderKey { get; set; }

        /// <summary>
        /// The reader name to use for this PDF.  This is optional.  When not supplied it will use the name of the document without a file extension.
        /// </summary>
        [Key(4)]
        public string ReaderName { get; set; }

        ///<summary>
        ///This is an authentication token.  Used to authenticate the user.
        ///</summary>
        [Key(5)]
        public string AuthenticatedToken { get; set; }
        
        /// <summary>
        /// This is custom data that can be used by the client to store additional information.
        /// </summary>
        [Key(6)]
        public string ExtensionData { get; set; }

        /// <summary>
        /// File identifier unique to PPDFr processes. This will ensure no duplicate entries are saved/processed.
        /// </summary>
        [Key(7)]
        public string UniqueDocCopyId { get; set; }
        
        /// <summary>
        /// This is a key value pair of tokens that can be used to generate a document on the fly. For instance a public document link.
        /// </summary>
        [Key(8)]
        public Dictionary<string, string> Tokens { get; set; }

        /// <summary>
        /// This is a unique type used to determine the contents of the Tokens object.
        /// </summary>
        [Key(9)]
        public string UniqueType { get; set; }

        /// <summary>
        /// A payload that carries no element for key 10 leaves this false, its default value.
        /// </summary>
        [VBusIgnore("2024.15")]
        [Key(10)]
        public bool CreateActivity { get; set; }
    }
}
