/*
 * Portal request and settings shapes. Each request type here, and CheckPortalDocuments too,
 * derives from PortalRequest, so each carries the caller's RequestMetadata, the external account
 * id and an SSO token map. PasswordChangeWithTokenRequest builds on TokenVerificationRequest to
 * add a password. PortalSettings, together with the PortalContext, LinkPortalSettings and
 * PagePortalSetting types it nests, is laid out for MessagePack by integer key.
 * CheckPortalDocuments sends document ids, and the CheckedPortalDocument results add expiry and
 * download flags to them.
 */
namespace Brisalia.WebViewer.Contracts.Portal
{
    using System;
    using System.Collections.Generic;
    using MessagePack;

    /// <summary>
    /// The ReaderName travels with the batch of documents to be checked.
    /// </summary>
    public class CheckPortalDocuments : PortalRequest
    {
        public IEnumerable<CheckPortalDocument> Docs { get; set; }

        public string ReaderName { get; set; }
    }

    public class CheckPortalDocumentsResult
    {
        public IEnumerable<CheckedPortalDocument> Docs { get; set; }
    }

    public class CheckPortalDocument
    {
        public Guid DocumentId { get; set; }
        public Guid VersionId { get; set; }
        public string DocCode { get; set; }
    }

    /// <summary>
    /// Inherits DocumentId, VersionId and DocCode, so each result echoes the document it describes
    /// and adds its own flags.
    /// </summary>
    public class CheckedPortalDocument : CheckPortalDocument
    {
        public bool Expired { get; set; }

        public bool AllowProtectedDownload { get; set; }
        public bool AllowSourceDownload { get; set; }
    }

    /// <summary>
    /// Implements IAccountContext with settable properties and adds alias, notification and
    /// manual-login flags. The two string constants are shared by the type, not held per instance.
    /// </summary>
    [MessagePackObject]
    public class PortalContext : IAccountContext
    {
        [Key(0)]
        public const string REQUEST_DATA_CONTEXT_KEY = "PORTAL_CONTEXT";
        [Key(1)]
        public const string PORTAL_PLACEMENT_TOKEN = "__PORTAL__";
        [Key(2)]
        public bool PasswordRecoveryAllow { get; set;}
        [Key(3)]
        public string PasswordRecoveryCustomUrl { get; set; }
        [Key(4)]
        public string PasswordRecoveryTitle { get; set; }
        [Key(5)]
        public string ExternalAccountKey { get; set; }
        [Key(6)]
        public string Alias { get; set; }
        [Key(7)]
        public bool NotificationSettingsEnabled { get; set; }
        [Key(8)]
        public bool ManualLoginEnabled { get; set; }
    }

    public class PortalRequest
    {
        public RequestMetadata Metadata { get; set; }
        public string ExternalAccountId { get; set; }
        public Dictionary<string, string> SSOTokens { get; set; }
    }

    /// <summary>
    /// Identifies the reader by external key and gives the old and the new password.
    /// </summary>
    public class PasswordChangeRequest : PortalRequest
    {
        public string ExternalReaderKey { get; set; }
        public string OldPassword { get; set; }
        public string NewPassword { get; set; }
    }

    /// <summary>
    /// Names the reader and gives a format string for the recovery URL.
    /// </summary>
    public class PasswordResetRequest : PortalRequest
    {
        public string RecoveryUrlFormat { get; set; }
        public string ReaderName { get; set; }
    }

    /// <summary>
    /// Center is 0, so a SubBannerLogosAlignment that is never set reads Center.
    /// </summary>
    public enum SubBannerLogosAlignment
    {
        Center = 0,
        Left = 1,
        Right = 2,
    }

    /// <summary>
    /// The keys jump from 9 to 13, so positions 10 to 12 are empty in the serialized array. Reusing
    /// them would misread data written with the current layout.
    /// </summary>
    [MessagePackObject]
    public class PortalSettings
    {
        [Key(0)]
        public string PortalAlias { get; set; }
        [Key(1)]
        public string PendingPortalAlias { get; set; }
        [Key(2)]
        public string AccountName { get; set; }
        [Key(3)]
        public PortalContext Context { get; set; }
        [Key(4)]
        public LinkPortalSettings NewReader { get; set; }
        [Key(5)]
        public Dictionary<string, PagePortalSetting> Pages { get; set; }
        [Key(6)]
        public bool AllowReaderNameToDifferFromEmailAddress { get; set; }
        [Key(7)]
        public bool AllowChangePassword { get; set; }
        [Key(8)]
        public bool IsEnabled { get; set;}
        [Key(9)]
        public string WebViewerUrl { get; set; }

        // root folder portal settings
        [Key(13)]
        public bool ShowFolders { get; set; }
        [Key(14)]
        public string FolderBackgroundColor { get; set; }
        [Key(15)]
        public string FolderTextColor { get; set; }
        [Key(16)]
        public string PortalHeader { get; set; }
        /// <summary>
        /// Virtual, unlike the other members, so a subclass can override how CustomField is read or
        /// stored.
        /// </summary>
        [Key(17)]
        public virtual string CustomField { get; set; }

        [Key(18)]
        public string RootFolderDescriptionSection { get; set; }
        [Key(19)]
        public string RootFolderPortalFolderName { get; set; }
        [Key(20)]
        public bool RootFolderUsePortalImage { get; set; }
        [Key(21)]
        [Obsolete("From account service, this field is not filled in")]
        public string RootFolderPortalImage { get; set; }
        [Key(22)]
        public bool RootFolderUseFolderSpecificColors { get; set; }
        [Key(23)]
        public string RootFolderPortalBackgroundColor { get; set; }
        [Key(24)]
        public string RootFolderPortalTextColor { get; set; }


        /// <summary>
        /// Sub banner settings
        /// </summary>

        [Key(25)]
        public string SubBannerColor { get; set; }
        [Key(26)]
        public SubBannerLogosAlignment SubBannerLogosAlignment { get; set; }
        [Key(27)]
        public bool ShowSubBanner { get; set; }
        [Key(28)]
        [Obsolete("From account service, this field is not filled in")]
        public List<string> SubBannerImages { get; set; }
    }

    /// <summary>
    /// Nothing is 0, so a PortalChangeType that is never set reads Nothing.
    /// </summary>
    public enum PortalChangeType {
        Nothing,
        LogOut,
        ReloadContent
    }


    /// <summary>
    /// An Allow flag with an optional custom URL and title; PortalSettings uses it for NewReader.
    /// </summary>
    [MessagePackObject]
    public class LinkPortalSettings
    {
        [Key(0)]
        public bool Allow { get; set; }
        [Key(1)]
        public string CustomUrl { get; set; }
        [Key(2)]
        public string Title { get; set; }
    }
    /// <summary>
    /// Holds a single title; PortalSettings.Pages maps a string key to each instance.
    /// </summary>
    [MessagePackObject]
    public class PagePortalSetting
    {
        [Key(0)]
        public string Title { get; set; }
    }

    /// <summary>
    /// Carries the email, reader name, portal account name and password, free-form FormFields, and
    /// a format string for the email verification URL.
    /// </summary>
    public class SignUpRequest : PortalRequest
    {
        public string Email { get; set; }
        public string ReaderName { get; set; }
        public string PortalAccountName { get; set; }
        public string Password { get; set; }
        public Dictionary<string, string> FormFields { get; set; }
        public string EmailVerificationUrlFormat { get; set; }
    };

    /// <summary>
    /// A token plus a portal account name; PasswordChangeWithTokenRequest extends it with a new
    /// Password.
    /// </summary>
    public class TokenVerificationRequest : PortalRequest
    {
        public string Token { get; set; }
        public string PortalAccountName { get; set; }
    }

    public class PasswordChangeWithTokenRequest : TokenVerificationRequest
    {
        public string Password { get; set; }
    }

}
