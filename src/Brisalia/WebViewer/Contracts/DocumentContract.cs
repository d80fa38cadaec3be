/*
 * Describes one stored document: its identifiers and alias, source and version details, reading
 * policy, file metadata and encryption settings. Policy and DocumentMetadata nest the
 * DynamicDocumentPolicy and DocumentMetadata types, so a single Document carries both its access
 * rules and its descriptive data.
 */
namespace Brisalia.WebViewer.Contracts
{
    using System;
    using Brisalia.ppdf.Contracts;

    public class Document
    {
        /// <summary>
        /// A Guid is a value type, so this reads Guid.Empty until it is assigned.
        /// </summary>
        public Guid Id
        {
            get;
            set;
        }

        public string Alias
        {
            get; set;
        }

        public string ExternalKey
        {
            get; set;
        }

        public string PrevVersionExternalKey
        {
            get; set;
        }

        public string WebViewerUrlOverride
        {
            get; set;
        }

        public string ExternalAccountId
        {
            get; set;
        }

        public string CheckSum
        {
            get; set;
        }

        /// <summary>
        /// Non-nullable, unlike LastUpdatedOn, so an unset CreatedOn reads DateTime.MinValue rather
        /// than null.
        /// </summary>
        public DateTime CreatedOn
        {
            get; set;
        }

        public DateTime? LastUpdatedOn
        {
            get; set;
        }

        public string Version
        {
            get; set;
        }

        public bool AuthenticationRequired
        {
            get; set;
        }

        public string SourceProvider
        {
            get; set;
        }

        public string SkipPages
        {
            get; set;
        }
        public DynamicDocumentPolicy Policy
        {
            get;
            set;
        }

        public DocumentMetadata DocumentMetadata
        {
            get; set;
        }

        public string UserDefinedMetadata
        {
            get;set;
        }

        public bool EnableVersionNotification
        {
            get;
            set;
        }

        public string EncryptionPassword
        {
            get;
            set;
        }

        /// <summary>
        /// A plain bool, so it reads false unless it is set; it sits alongside EncryptionPassword.
        /// </summary>
        public bool EncryptionPasswordAutomaticallyProvided
        {
            get;
            set;
        }
    }
}
