/*
 * Keeps the older form submit context, whose flat Doc mixes version-level and document-level
 * fields, and converts it to and from the current Contracts.FormSubmitContext.
 * MapToCurrentContractVersion builds the nested DocVersion and Doc from a stored Version and its
 * Document, taking client, server and form data from this context. MapFromCurrentContractVersion
 * flattens DocVersion back into Doc, then fills the document fields, Form and Folder from the
 * nested document when there is one.
 */
namespace Brisalia.ppdf.Contracts.v1_0
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Flat document shape of the older contract, with version-level fields (doc code, URLs,
    /// password, skip pages) next to document-level ones (folder, title, policy, DRM flags).
    /// </summary>
    public class Doc
    {
        public bool OptionFloatingLoginForm { get; set; }
        public string DocBaseUrl { get; set; }
        public long? OptionDrmFlags { get; set; }
        public Guid AccountId { get; set; }
        public string EipUrl { get; set; }
        public Guid? FolderId { get; set; }
        public string FolderIdPath { get; set; }
        public string Title { get; set; }
        public int InternalId { get; set; }
        public string DocCode { get; set; }
        public int YearCreated { get; set; }
        public Guid Id { get; set; }
        public string ExternalKey { get; set; }
        public string WebViewerType { get; set; }
        public string WebViewerUrl { get; set; }
        public string DownloadUrl { get; set; }
        public string ProtectionPassword { get; set; }
        public bool DoNotEncryptContents { get; set; }
        public bool EncryptOnlyEmbeddedFiles { get; set; }
        public Guid? PolicyId { get; set; }
        public Policy Policy { get; set; }
        public DateTime? CreatedOn { get; set; }
        public DateTime? LastUpdatedOn { get; set; }
        public string Status { get; set; }
        public string UniqueDocCopyId { get; set; }
        public string SkipPages { get; set; }
        /// <summary>
        /// MapFromCurrentContractVersion fills this from the nested document's Policy.CustomField,
        /// and leaves it null when that policy is null.
        /// </summary>
        public virtual string CustomField { get; set; }
    }
    public class FormSubmitContext
    {
        public string Version { get; set; }
        public Guid AccountId { get; set; }
        public Doc Doc { get; set; }
        public string UniqueDocCopyId { get; set; }
        /// <summary>
        /// MapFromCurrentContractVersion sets both this and Doc.Id from DocVersion.Id, which is the
        /// version's id, not the nested document's Id.
        /// </summary>
        public Guid? DocId { get; set; }
        public Folder Folder { get; set; }
        public Form Form { get; set; }
        public FormSubmitType FormSubmitType { get; set; }
        public Dictionary<string, FormField> FormFields { get; set; }
        public string ServerBaseUrl { get; set; }
        public string ServerLicenseKey { get; set; }
        public DateTime ServerTime { get; set; }
        public string ClientAppName { get; set; }
        public string ClientAppVersion { get; set; }
        public string ClientDeviceId { get; set; }
        public bool ClientHasOfflineAccess { get; set; }
        public string ClientInjectVersion { get; set; }
        public string ClientIpAddress { get; set; }
        public string ClientLanguage { get; set; }
        public List<OfflineEvent> ClientOfflineEvents { get; set; }
        public bool ClientOutOfBrowser { get; set; }
        public string ClientPlatform { get; set; }
        /// <summary>
        /// Neither mapping method reads or writes this, so it is not carried across in either
        /// direction.
        /// </summary>
        public string LocalSessionId { get; set; }
        public bool? IsSilent { get; set; }
        public bool? IsSameSessionSso { get; set; }
        public string VersionName { get; set; }

        #region versioning

        /// <summary>
        /// Builds a current-contract context from this one plus a stored version. Version and
        /// document fields come from version and version.Document, while account, client, server
        /// and form data come from this context. version, version.Document and this.Doc must be
        /// non-null, because all three are dereferenced; latestVersion may be null.
        /// </summary>
        public Contracts.FormSubmitContext MapToCurrentContractVersion(Contracts.Version version, Contracts.Version latestVersion)
        {
            var ctx = this;
            // The result is stamped "5.3". UniqueDocCopyId is read from this.Doc, not from the
            // top-level property, and Folder gets only an Id, built when FolderId has a value.
            // ContentType is the Type member name lower-cased, so a member named AbcDef gives
            // "abcdef". IsMostRecentVersion is true only when the document's
            // MostRecentActiveVersionId equals version.Id. FormFields and ClientOfflineEvents are
            // assigned by reference, so both contexts share those collections.
            var formSubmitContext = new Contracts.FormSubmitContext
            {
                Version = "5.3",
                AccountId = ctx.AccountId,
                VersionName = ctx.VersionName,
                DocVersion = new FormSubmitDocumentVersion
                {
                    CreatedOn = version.CreatedOn,
                    Id = version.Id,
                    UniqueDocCopyId = ctx.Doc.UniqueDocCopyId,
                    ExternalKey = version.ExternalKey,
                    EncryptOnlyEmbeddedFiles = version.EncryptOnlyEmbeddedFiles,
                    DoNotEncryptContents = version.DoNotEncryptContents,
                    DocCode = version.DocCode,
                    DownloadUrl = version.DownloadUrl,
                    InternalId = version.InternalId,
                    LastUpdatedOn = version.LastUpdatedOn,
                    SkipPages = version.SkipPages,
                    Status = version.Status,
                    WebViewerType = version.WebViewerType,
                    WebViewerUrl = version.WebViewerUrl,
                    ProtectionPassword = version.ProtectionPassword,
                    Doc = new FormSubmitDocument
                    {
                        AccountId = ctx.AccountId,
                        CreatedOn = version.Document.CreatedOn,
                        DocBaseUrl = version.Document.DocBaseUrl,
                        EipUrl = version.Document.EipUrl,
                        Folder = version.Document.FolderId == null ? null : new Folder { Id = version.Document.FolderId.Value },
                        FolderId = version.Document.FolderId,
                        FolderIdPath = version.Document.FolderIdPath,
                        Id = version.Document.Id,
                        LastUpdatedOn = version.Document.LastUpdatedOn,
                        OptionDrmFlags = version.Document.OptionDrmFlags,
                        OptionFloatingLoginForm = version.Document.OptionFloatingLoginForm,
                        Policy = version.Document.Policy,
                        PolicyId = version.Document.PolicyId,
                        Status = version.Document.Status,
                        Version = version.Document.Version,
                        VersionCount = version.Document.VersionCount,
                        YearCreated = version.Document.YearCreated,
                        Title = version.Document.Title,
                        ContentType = version.Document.Type.ToString().ToLower(),
                        EnableVersionNotification = version.Document.EnableVersionNotification
                    },
                },
                ClientAppName = ctx.ClientAppName,
                ClientAppVersion = ctx.ClientAppVersion,
                ClientDeviceId = ctx.ClientDeviceId,
                ClientHasOfflineAccess = ctx.ClientHasOfflineAccess,
                ClientInjectVersion = ctx.ClientInjectVersion,
                ClientIpAddress = ctx.ClientIpAddress,
                ClientLanguage = ctx.ClientLanguage,
                ClientOfflineEvents = ctx.ClientOfflineEvents,
                ClientOutOfBrowser = ctx.ClientOutOfBrowser,
                ClientPlatform = ctx.ClientPlatform,
                FormFields = ctx.FormFields,
                FormSubmitType = ctx.FormSubmitType,
                IsSameSessionSso = ctx.IsSameSessionSso,
                IsSilent = ctx.IsSilent,
                ServerBaseUrl = ctx.ServerBaseUrl,
                ServerLicenseKey = ctx.ServerLicenseKey,
                ServerTime = ctx.ServerTime,
                IsMostRecentVersion = version.Document.MostRecentActiveVersionId == version.Id
            };

            // When latestVersion is null, MostRecentDocVersion stays unset. Otherwise only its id,
            // status, doc code, download URL and viewer URL are copied.
            if (latestVersion != null)
            {
                formSubmitContext.DocVersion.Doc.MostRecentDocVersion = new FormSubmitMostRecentDocumentVersionInfo
                {
                    Id = latestVersion.Id,
                    Status = latestVersion.Status,
                    DocCode = latestVersion.DocCode,
                    DownloadUrl = latestVersion.DownloadUrl,
                    WebViewerUrl = latestVersion.WebViewerUrl
                };
            }

            // DocVersion.Doc is always built by this method, which is the nested object the
            // reverse mapping checks before reading.
            return formSubmitContext;
        }

        /// <summary>
        /// Flattens a current-contract context into the older shape and stamps it "5.0". context
        /// and context.DocVersion must be non-null, since DocVersion is read unconditionally.
        /// </summary>
        public static FormSubmitContext MapFromCurrentContractVersion(Contracts.FormSubmitContext context)
        {
            // Doc.CreatedOn and Doc.Id come from DocVersion, so they describe the version rather
            // than the document. FormFields and ClientOfflineEvents are assigned by reference, not
            // copied.
            var formSubmitContext = new FormSubmitContext
            {
                Version = "5.0",
                UniqueDocCopyId = context.DocVersion.UniqueDocCopyId,
                AccountId = context.AccountId,
                DocId = context.DocVersion.Id,
                VersionName = context.VersionName,
                Doc = new Doc
                {
                    AccountId = context.AccountId,
                    CreatedOn = context.DocVersion.CreatedOn,
                    Id = context.DocVersion.Id,
                    UniqueDocCopyId = context.DocVersion.UniqueDocCopyId,
                    ExternalKey = context.DocVersion.ExternalKey,
                    EncryptOnlyEmbeddedFiles = context.DocVersion.EncryptOnlyEmbeddedFiles,
                    DoNotEncryptContents = context.DocVersion.DoNotEncryptContents,
                    DocCode = context.DocVersion.DocCode,
                    DownloadUrl = context.DocVersion.DownloadUrl,
                    InternalId = context.DocVersion.InternalId,
                    LastUpdatedOn = context.DocVersion.LastUpdatedOn,
                    SkipPages = context.DocVersion.SkipPages,
                    Status = context.DocVersion.Status,
                    WebViewerType = context.DocVersion.WebViewerType,
                    WebViewerUrl = context.DocVersion.WebViewerUrl,
                    ProtectionPassword = context.DocVersion.ProtectionPassword
                },
                ClientAppName = context.ClientAppName,
                ClientAppVersion = context.ClientAppVersion,
                ClientDeviceId = context.ClientDeviceId,
                ClientHasOfflineAccess = context.ClientHasOfflineAccess,
                ClientInjectVersion = context.ClientInjectVersion,
                ClientIpAddress = context.ClientIpAddress,
                ClientLanguage = context.ClientLanguage,
                ClientOfflineEvents = context.ClientOfflineEvents,
                ClientOutOfBrowser = context.ClientOutOfBrowser,
                ClientPlatform = context.ClientPlatform,
                FormFields = context.FormFields,
                FormSubmitType = context.FormSubmitType,
                IsSameSessionSso = context.IsSameSessionSso,
                IsSilent = context.IsSilent,
                ServerBaseUrl = context.ServerBaseUrl,
                ServerLicenseKey = context.ServerLicenseKey,
                ServerTime = context.ServerTime,
            };

            // Without a nested document, Doc keeps only its version-level fields, and Form and
            // Folder stay null.
            if (context.DocVersion.Doc != null)
            {
                var document = context.DocVersion.Doc;
                var doc = formSubmitContext.Doc;
                doc.Policy = document.Policy;
                doc.PolicyId = document.PolicyId;
                doc.FolderId = document.FolderId;
                doc.FolderIdPath = document.FolderIdPath;
                doc.YearCreated = document.YearCreated;
                doc.Title = document.Title;
                doc.DocBaseUrl = document.DocBaseUrl;
                doc.EipUrl = document.EipUrl;
                doc.OptionFloatingLoginForm = document.OptionFloatingLoginForm;
                doc.OptionDrmFlags = document.OptionDrmFlags;
                // The null-conditional yields null instead of throwing when the document has no
                // policy.
                doc.CustomField = document.Policy?.CustomField;

                // Form is set only when a policy with a FormId exists, and the new Form carries
                // just that Id.
                if (document.Policy != null)
                {
                    if (document.Policy.FormId != null)
                        formSubmitContext.Form = new Form { Id = document.Policy.FormId.Value };
                }

                // Prefers the nested Folder object; otherwise it builds one from FolderId, falling
                // back to Guid.Empty. For example, a null Folder and a null FolderId give a Folder
                // whose Id is Guid.Empty, so Folder is never null once a nested document exists.
                if (document.Folder != null)
                    formSubmitContext.Folder = document.Folder;
                else
                    formSubmitContext.Folder = new Folder { Id = document.FolderId ?? Guid.Empty };
            }

            return formSubmitContext;
        }

        #endregion
    }
}
