/*
 * Shared request and response shapes for the viewer and its document portal: error reports,
 * full-text search results, portal folders and documents, unlock requests and responses, reader
 * request metadata and watermark settings. UnlockRequest pairs an UnlockRequestType with the
 * credentials, token or custom data that the type uses. UnlockResponse returns the outcome
 * together with the policy and metadata to apply. Of the types here, only RequestMetadata carries
 * serialization attributes, and it is laid out for MessagePack by integer key.
 */
namespace Brisalia.WebViewer.Contracts
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using MessagePack;

    /// <summary>
    /// An error report whose InnerException points to another Error, forming a chain that ends at
    /// the first null InnerException.
    /// </summary>
    public class Error
    {
        public string Code
        {
            get;set;
        }

        public string Message
        {
            get;set;
        }

        public string StackTrace
        {
            get;set;
        }

        public string ExceptionType
        {
            get;set;
        }

        public Error InnerException
        {
            get;set;
        }
    }

    /// <summary>
    /// Adds a map from each key to its list of validation messages, on top of the inherited error
    /// fields.
    /// </summary>
    public class ValidationError : Error
    {
        public  Dictionary<string, List<string>> Validation
        {
            get;set;
        }
    }

    /// <summary>
    /// One page of search results. NextPageNumber is nullable, so a missing next page can be told
    /// apart from page 0.
    /// </summary>
    public class FullTextSearchResult
    {
        public bool Legacy
        {
            get;
            set;
        }

        public int? NextPageNumber
        {
            get;
            set;
        }

        public IEnumerable<PortalDocument> Results
        {
            get;
            set;
        }

        public string UserUniqueToken { get; set; }
    }

    /// <summary>
    /// Uses public fields rather than properties; it pairs a document Guid with a document code and
    /// a back URL.
    /// </summary>
    public class OutlookDocument
    {
        public Guid DocumentId;
        public string DocCode;
        public string BackUrl;
    }

    /// <summary>
    /// Lists the emails and the documents covered by one request, plus an activation Uri.
    /// </summary>
    public class OutlookPermissionRequest
    {
        public List<string> Emails { get; set; }

        public List<OutlookDocument> Documents { get; set; }

        public Uri ActivationUri { get; set; }
    }

    /// <summary>
    /// Records the first page number with a full-text match, the text found there and the search
    /// string that was used.
    /// </summary>
    public class FullTextFields
    {
        public int FirstResultPageNumber
        {
            get;
            set;
        }

        public string FirstResultText
        {
            get;
            set;
        }

        public string SearchString
        {
            get;
            set;
        }
    }
    /// <summary>
    /// Holds the id, title and creation date that PortalDocument and PortalFolder both inherit.
    /// </summary>
    public class PortalBase
    {
        public Guid Id
        {
            get;
            set;
        }

        public string Title
        {
            get;
            set;
        }

        public DateTime CreatedDate
        {
            get;
            set;
        }
    }

    /// <summary>
    /// A document entry in the portal: file names, view and download links, version details, tags,
    /// a type key and any full-text match details.
    /// </summary>
    public class PortalDocument : PortalBase
    {
        public string RawFileName
        {
            get;
            set;
        }

        public string ProtectedFileName
        {
            get;
            set;
        }

        public Guid FolderId
        {
            get;
            set;
        }

        public string WebViewerUrl
        {
            get;
            set;
        }

        public string DownloadUrl
        {
            get;
            set;
        }

        public string DownloadSourceFileUrl
        {
            get;
            set;
        }

        public DateTime LatestVersionCreatedDate
        {
            get;
            set;
        }

        public double ReadThroughRate
        {
            get;
            set;
        }

        public Guid LatestVersionId
        {
            get;
            set;
        }

        public string DocCode
        {
            get;
            set;
        }

        public IEnumerable<string> Tags
        {
            get;
            set;
        }

        public string DocTypeKey
        {
            get;
            set;
        }

        public FullTextFields FullTextFields
        {
            get;
            set;
        }

        public string ExternalKey
        {
            get;
            set;
        }

        public string Type { get; set; }

        public bool StoreOnly { get; set; }
    }

    /// <summary>
    /// Folders nest through SubFolders, so a folder and all of its descendants form a tree.
    /// </summary>
    public class PortalFolder : PortalBase
    {
        public string PortalFolderName
        {
            get;
            set;
        }

        public bool UseFolderSpecificColors
        {
            get; set;
        }

        public string PortalBackgroundColor
        {
            get; set;
        }

        public string PortalTextColor
        {
            get; set;
        }

        public string DescriptionSection { get; set; }

        public string PortalImage { get; set; }
        public bool UsePortalImage { get; set; }

        public IEnumerable<PortalFolder> SubFolders
        {
            get;
            set;
        }
    }

    /// <summary>
    /// One portal view: the main folder, its documents, a list of tags, a user unique token and a
    /// ForcePasswordReset flag.
    /// </summary>
    public class PortalDocumentsResponse
    {
        public PortalFolder MainFolder;
        public IEnumerable<PortalDocument> PortalDocuments;
        public IEnumerable<string> Tags;
        public string UserUniqueToken;
        public bool ForcePasswordReset;
    }

    public class SimpleMessage
    {
        public string Message
        {
            get;set;
        }
    }

    /// <summary>
    /// Thumbnail content held as a Stream, together with its last modification time and a type
    /// string.
    /// </summary>
    public class Thumbnail
    {
        public Stream Stream
        {
            get; set;
        }

        public DateTime LastModification
        {
            get; set;
        }

        public string Type
        {
            get; set;
        }
    }

    /// <summary>
    /// The members have no explicit values, so they are numbered from 0 in order:
    /// UNLOCK_BY_CREDENTIALS is 0, UNLOCK_BY_TWO_FA is 7, and an unset Type reads
    /// UNLOCK_BY_CREDENTIALS. Inserting a member shifts the number of every member after it.
    /// </summary>
    public enum UnlockRequestType {
        /// <summary>
        /// credentials in credentials field, no token
        /// </summary>
        UNLOCK_BY_CREDENTIALS,

        /// <summary>
        /// SSO data in CustomData, no token, no credentials
        /// </summary>
        UNLOCK_BY_SSO_DATA,

        /// <summary>
        /// same as before, but with authenticated token
        /// </summary>
        UNLOCK_NEW_DOCUMENT_BY_EXISTING_TOKEN,

        /// <summary>
        /// no SSO data, no credentials, only token
        /// </summary>
        REVALIDATE_UNLOCK_BY_EXISTING_TOKEN,

        /// <summary>
        /// no SSO, only credentials.
        /// </summary>
        UNLOCK_WEB_PRINT,

        /// <summary>
        /// no SSO, only token.
        /// </summary>
        SOCIAL,

        /// <summary>
        /// no SSO, only credentials.
        /// </summary>
        UNLOCK_BY_CREDENTIALS_FROM_DATABASE,

        UNLOCK_BY_TWO_FA
    }

    /// <summary>
    /// Holds a reader name and password, plus a HashingKey carried with them.
    /// </summary>
    public class Credentials {
        public string ReaderName { get; set; }
        public string Password { get; set; }
        public string HashingKey { get; set; }
    }

    /// <summary>
    /// The verification code is an int, so it keeps no leading zeros: an entry of 012345 and an
    /// entry of 12345 hold the same value.
    /// </summary>
    public class TwoFaCredentials
    {
        public string ReaderName { get; set; }
        public int VerificationCode { get; set; }
    }

    /// <summary>
    /// Which fields are used depends on Type, as the UnlockRequestType member comments describe;
    /// CustomData holds the SSO data for UNLOCK_BY_SSO_DATA.
    /// </summary>
    public class UnlockRequest
    {
        public UnlockRequestType Type { get; set; }
        public RequestMetadata ReaderRequestMetadata { get; set; }
        public Credentials Credentials { get; set; }
        public string AuthenticatedToken { get; set; }
        public Dictionary<string, string> CustomData { get; set; }
        public string ExternalAccountKey { get; set; }
        public string ExternalDocumentKey { get; set; }

        public bool IsPortalRequest { get; set; }
    }

    /// <summary>
    /// Reports IsUnlocked with a NotUnlockReason string, the reader's identity, an authenticated
    /// token, feature flags, a TwoFaNeeded flag, and the policy and metadata for the document.
    /// </summary>
    public class UnlockResponse
    {
        public bool IsUnlocked { get; set; }
        public string NotUnlockReason { get; set; }
        public bool IsDocumentVersionActive { get; set; }

        public string ExternalReaderKey { get; set; }
        public string ReaderDisplayName { get; set; }
        public string AuthenticatedToken { get; set; }
        public bool AllowDownloadSourceFile { get; set; }
        public bool IsWebAccessibilityEnabled { get; set; }
        public string PasswordResetToken { get; set; }

        public bool TwoFaNeeded { get; set; }

        public DynamicDocumentPolicy Policy { get; set; }

        public DocumentMetadata Metadata { get; set; }
    }

    /// <summary>
    /// Explicit values run from 0 to 2, and Center is 0, so a Watermark whose Alignment is never
    /// set reads Center.
    /// </summary>
    public enum WatermarkAlignment
    {
        Center =    0,
        Left =      1,
        Right =     2
    }

    /// <summary>
    /// Field is 0, so a Watermark whose WatermarkType is never set reads Field.
    /// </summary>
    public enum DefinedWatermarkType
    {
        /// <summary>
        /// Defined by type 
        /// </summary>
        Field = 0,
        /// <summary>
        /// Defined by layer
        /// </summary>
        LegacyLayer = 1,
        /// <summary>
        /// Defined by layer
        /// </summary>
        Layer = 2
    }

    /// <summary>
    /// Each Key is the member's position in the MessagePack array. Renumbering or reusing a key
    /// breaks the reading of data written with the old layout, so a new member needs a new key.
    /// </summary>
    [MessagePackObject]
    public class RequestMetadata
    {
        [Key(0)]
        public string ClientIpAddress { get; set; }
        [Key(1)]
        public string UserAgent { get; set; }
        [Key(2)]
        public string[] UserLanguages { get; set; }
        [Key(3)]
        public Uri RequestedServerUri { get; set; }
        [Key(4)]
        public Guid ComputerId { get; set; }
        [Key(5)]
        public string Lang { get; set; }
    }

    /// <summary>
    /// Position, size and opacity are decimals and FontSize is a nullable double. Opacity and
    /// Repeat are nullable, so an unset value stays distinct from zero or false.
    /// </summary>
    public class Watermark
    {
        public string FontName { get; set; }
        public double? FontSize { get; set; }
        public string Color { get; set; }
        public decimal PositionX { get; set; }
        public decimal PositionY { get; set; }
        public decimal Width { get; set; }
        public decimal Height { get; set; }
        public int Rotation { get; set; }
        public decimal? Opacity { get; set; }
        public bool? Repeat { get; set; }
        public string TextualContent { get; set; }
        public string SkipPages { get; set; }
        public DefinedWatermarkType WatermarkType { get; set; }
        public WatermarkAlignment Alignment { get; set; }
    }
}
