using System;
using System.Collections.Generic;
using MessagePack;

namespace Brisalia.ppdf.Contracts
{
    /// <summary>
    /// MessagePack maps these members by their integer keys, so a key number must never change or
    /// be reused. Obsolete members keep their slots.
    /// </summary>
    [MessagePackObject]
    public class AccountCustomization
    {
        [Key(0)]
        public int? WebviewerAnalyticTimeout { get; set; }

        // This is not set by from account service, do not use.
        [System.Obsolete("From account service, this field is not filled in")]
        [Key(1)]
        public string WebViewerSignInLogo { get; set; }

        [Key(2)]
        public string WebViewerSignInDescription { get; set; }

        // This is not set by from account service, do not use.
        [Obsolete("From account service, this field is not filled in")]
        [Key(3)]
        public string WebViewerLogo { get; set; }

        [Key(4)]
        public string WebViewerBannerColor { get; set; }

        [Key(5)]
        public string WebViewerButtonColor { get; set; }

        [Key(6)]
        public string WebViewerHoverButtonColor { get; set; }

        [Key(7)]
        public string WebViewerTextColor { get; set; }

        [Key(8)]
        public string WebViewerAdditionalTextColor { get; set; }

        // This is not set by from account service, do not use.
        [Obsolete("From account service, this field is not filled in")]
        [Key(9)]
        public string WebViewerFavicon { get; set; }

        [Key(10)]
        public string WebViewerCustomErrorUrl { get; set; }

        [Key(11)] public PasswordRecoverySettings PasswordRecoverySettings { get; set; }

        [Key(12)] public ProtectedDownload ProtectedDownload { get; set; }

        [Key(13)]
        public string CustomDocumentDownloadUrl { get; set; }

        [Key(14)]
        public string DownloadQueryEncryptionKey { get; set; }

        /// <summary>
        /// Never set this field.
        /// </summary>
        /// <value>
        /// Never set this field.
        /// </value>
        [Obsolete]
        [Key(15)]
        public string DO_NOT_USE { get; set; }

        /// <summary>
        /// Key 15 stays held by DO_NOT_USE, so any new member takes a key after 16.
        /// </summary>
        [Key(16)]
        public List<string> EnabledLanguages { get; set; }
    }

    public static class AccountFeaturesExtensions
    {
        /// <summary>
        /// True when any bit of flag is set in feature. A multi-bit flag needs only one bit to
        /// match, and a zero flag always gives false.
        /// </summary>
        public static bool HasFeature(this AccountFeature feature, AccountFeature flag)
        {
            return (feature & flag) != 0;
        }
    }
}
