/*
 * Document data sent with a form submission. FormSubmitDocument holds a document's settings, its
 * folder and policy, and a summary of its newest version. FormSubmitDocumentVersion describes one
 * version and points back to its document through Doc. FormSubmitMostRecentDocumentVersionInfo is
 * a smaller summary of the newest version, with its code, download and viewer URLs, and status.
 */
using System;

namespace Brisalia.ppdf.Contracts
{
    public class FormSubmitDocument
    {
        /// <summary>
        /// Defaults Version to "5.3", so a document built without setting it still carries a
        /// version string; any later assignment replaces this value.
        /// </summary>
        public FormSubmitDocument()
        {
            Version = "5.3";
        }

        public Guid Id { get; set; }

        public string Version { get; set; }

        public int? VersionCount { get; set; }

        public string Status { get; set; }

        public DateTime? CreatedOn { get; set; }

        public DateTime? LastUpdatedOn { get; set; }

        public bool OptionFloatingLoginForm { get; set; }

        public string DocBaseUrl { get; set; }

        public long? OptionDrmFlags { get; set; }

        public Guid AccountId { get; set; }

        public string EipUrl { get; set; }

        /// <summary>
        /// FolderId and Folder hold the id and the object separately, as PolicyId and Policy do;
        /// nothing in this class keeps the two in step.
        /// </summary>
        public Guid? FolderId { get; set; }

        public Folder Folder { get; set; }

        public string FolderIdPath {  get; set; }

        public string FileName { get; set; }

        public string Title { get; set; }

        public int YearCreated { get; set; }

        public Guid? PolicyId { get; set; }

        public Policy Policy { get; set; }

        /// <summary>
        /// Summary of the newest version, separate from the version that
        /// FormSubmitContext.DocVersion names.
        /// </summary>
        public FormSubmitMostRecentDocumentVersionInfo MostRecentDocVersion { get; set; }

        public bool EnableVersionNotification { get; set; }

        public string ContentType { get; set; }
    }

    public class FormSubmitDocumentVersion
    {
        public Guid Id { get; set; }
        /// <summary>
        /// Reference back to the owning document, so a version and its document can each refer to
        /// the other.
        /// </summary>
        public FormSubmitDocument Doc { get; set; }
        public string ExternalKey { get; set; }
        public DateTime? CreatedOn { get; set; }
        public DateTime? LastUpdatedOn { get; set; }
        public string Status { get; set; }
        public string Name { get; set; }
        public int InternalId { get; set; }
        public string DocCode { get; set; }
        public string WebViewerType { get; set; }
        public string WebViewerUrl { get; set; }
        public string DownloadUrl { get; set; }
        public string ProtectionPassword { get; set; }
        public bool DoNotEncryptContents { get; set; }
        public bool EncryptOnlyEmbeddedFiles { get; set; }
        public string UniqueDocCopyId { get; set; }
        public string SkipPages { get; set; }
    }

    public class FormSubmitMostRecentDocumentVersionInfo
    {
        public Guid Id { get; set; }

        public string DocCode { get; set; }

        public string DownloadUrl { get; set; }

        public string WebViewerUrl { get; set; }

        public string Status { get; set; }
    }
}
