/*
 * Describes one account's settings and feature switches as a data contract. It serializes through
 * MessagePack, where integer keys fix each property's slot, and through Newtonsoft JSON, where the
 * superuser-access enum travels as its name. Data annotations mark the fields a validator must
 * find present. GetAccountFeatures folds the boolean switches it lists into a single
 * AccountFeature flags value, so callers can test features bit by bit instead of reading each
 * property. Retired settings keep their keys, and some are marked obsolete as compile errors so no
 * code can touch them.
 */
using MessagePack;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Brisalia.Commons.VBUS.Api;
using KeyAttribute = MessagePack.KeyAttribute;

namespace Brisalia.ppdf.Contracts
{
    /// <summary>
    /// MessagePack reads and writes this type by its Key numbers. Renumbering or reusing a key
    /// would send data written with the old layout into the wrong property. Keys 10 and 12 are not
    /// used.
    /// </summary>
    [MessagePackObject]
    public class Account
    {
        [Key(0)]
        [Required]
        public Guid Id { get; set; }

        [Key(1)]
        [Required]
        public int InternalId { get; set; }
        
        [Key(2)]
        public string DocBaseUrlOverride { get; set; }
        
        [Key(3)]
        public string EipUrl { get; set; }
        
        [Key(4)]
        public string ExternalKey { get; set; }

        [Key(5)]
        [Required]
        public bool IsActive { get; set; }

        [Key(6)]
        [Required]
        public string Name { get; set; }

        /// <summary>
        /// This is obsolete without the error flag, so existing uses still compile with only a
        /// warning, and the nullable enum lets it be absent.
        /// </summary>
        [Key(7)]
        [Obsolete]
        public WebViewerType? WebViewerType { get; set; }

        [Key(8)]
        public bool NotificationSettingsEnabled { get; set; }

        [Key(9)]
        public string WebViewerBaseUrlOverride { get; set; }

        [Key(11)]
        public bool DownloadToPrintEnabled { get; set; }

        [Key(13)]
        public bool VideoEnabled { get; set; }

        [Key(14)]
        public bool AudioEnabled { get; set; }

        [Key(15)]
        public bool IntegrationSettingsEnabled { get; set; }

        [Key(16)]
        public bool ThumbnailScalingEnabled { get; set; }

        [Key(17)]
        [Required]
        public string AccountType { get; set; }

        [Key(18)]
        public bool WebViewerDocEncryptionEnabled { get; set; }

        [Key(19)]
        public bool AllowUserDefinedWebViewerEncryptionPassword { get; set; }

        [Key(20)]
        public bool AnalyticsEnabled { get; set; }

        /// <summary>
        /// This is obsolete with the error flag set: any code that reads or writes this property
        /// fails to compile. Key 21 stays declared, so that serialized slot remains taken.
        /// </summary>
        [Key(21)]
        [Obsolete("WebAccessibilityEnabled has been replaced with WebViewerControlsEnabled. Do not use it anymore.", true)]
        public bool WebAcessibilityEnabled { get; set; }

        /// <summary>
        /// The trial day counts are nullable, so null (no value given) is kept distinct from zero.
        /// </summary>
        [Key(22)]
        public int? TrialExpiryInDays { get; set; }
        
        [Key(23)]
        public int? TrialAccountDeletionInDays { get; set; }

        [Key(24)]
        public bool DisableTrialEmailNotification { get; set; }
        
        [Key(25)]
        public bool DocVersioningEnabled { get; set; }
        
        [Key(26)]
        public bool PasswordRecoveryAllow { get; set; }
        
        [Key(27)]
        public string PasswordRecoveryCustomUrl { get; set; }
        
        [Key(28)]
        public string PasswordRecoveryTitle { get; set; }
        
        /// <summary>
        /// AllowedApiHosts holds several hosts as an array, while AllowedUrls holds a single
        /// string.
        /// </summary>
        [Key(29)] public string[] AllowedApiHosts { get; set; }

        [Key(30)] public string AllowedUrls { get; set; }

        /// <summary>
        /// This is a sequence of string pairs rather than a dictionary, so duplicate keys can occur
        /// and the given order is kept.
        /// </summary>
        [Key(31)] public IEnumerable<KeyValuePair<string, string>> SupportedFileFormats { get; set; }

        [Key(32)] public bool IsPortalSettingsEnabled { get; set; }

        [Key(33)] public long? StorageLimit { get; set; }

        [Key(34)] public bool RemoveProtectedFromDownloadedFiles { get; set; }
        
        [Key(35)] public bool AllowDownloadSourceFile { get; set; }

        [Key(36)] public int? ReaderLimit { get; set; }

        [Key(37)] public List<string> DrmPolicyLevels { get; set; }

        [Key(38)] public bool EnforceStrongStaffPassword { get; set; }

        [Key(39)] public int? ForceStaffPwdResetDays { get; set; }

        [Key(40)] public int? FailedStaffLoginLockoutCount { get; set; }

        [Key(41)] public int? PreventStaffUsersReuseLastPasswordCount { get; set; }

        [Key(42)] public string HubspotUrl { get; set; }

        [Key(43)] public string AccountManager { get; set; }

        [Key(44)] public bool OptionFloatingLoginForm { get; set; }

        [Key(45)] public bool StaffUser2faFirstLogin { get; set; }

        [Key(46)] public bool StaffUser2fa { get; set; }

        [Key(47)] public bool LegacyDrmPolicyExpiryHandlingEnabled { get; set; }

        [Key(48)] public bool ManualLoginEnabled { get; set; }

        [Key(49)] public bool AuthExternalServiceEnabled { get; set; }

        [Key(50)] public TrialAccountState? TrialState { get; set; }

        [Key(51)] public bool OptionLegacyVersioningDisabled { get; set; }

        [Key(52)] public bool OptionOverridePingVersioning { get; set; }

        [Key(53)] public bool OptionLegacySsoDisabled { get; set; }

        [Key(54)] public string AccountKey { get; set; }

        [Key(55)] public long? OptionDrmFlags { get; set; }

        [Key(56)] public bool StaffRolesEnabled { get; set; }

        [Key(57)] public bool DocumentLimitEnabled { get; set; }

        [Key(58)] public bool ContentOpenLimitEnabled { get; set; }

        [Key(59)] public bool IPAddressLimitEnabled { get; set; }
        
        [Key(60)] public bool LocationRestrictionsEnabled { get; set; }
        
        [Key(61)] public bool LocationPermitsEnabled { get; set; }

        /// <summary>
        /// This is obsolete with the error flag, so it cannot be used in code, while key 62 stays
        /// reserved.
        /// </summary>
        [Obsolete("AdvancedClearUse is now enabled for everyone, don't use it", true)]
        [Key(62)] public bool AdvancedClearUseEnabled { get; set; }
        
        [Key(63)] public bool SSOSettingsEnabled { get; set; }

        /// Use WebViewerControlsEnabled instead
        [Key(64)]
        [Obsolete("AnnotationViewingEnabled has been replaced with WebViewerControlsEnabled. Do not use it anymore.", true)]
        public bool AnnotationViewingEnabled { get; set; }

        [Key(65)]
        public bool FlattenToImageEnabled { get; set; }

        [Key(66)]
        public bool WvImageSlicingEnabled { get; set; }
        [Key(67)]
        public bool LimitAnnotationHighlightText { get; set; }
        [Key(68)]
        public bool AdminSsoEnabled { get; set; }
        [Key(69)]
        public bool EndUserLimitCapEnabled { get; set; }
        /// <summary>
        /// StringEnumConverter makes Newtonsoft write this enum as its member name and read names
        /// back. The MessagePack key is unaffected. Unlike the other enums in this type, this one
        /// is not nullable.
        /// </summary>
        [Key(70)]
        [JsonConverter(typeof(StringEnumConverter))]
        public SuperuserAccess SuperuserAccess { get; set; }
        [Key(71)]
        public Guid? LocizeAccountId { get; set; }

        /// <summary>
        /// These three properties carry VBusIgnore from the VBUS API library with the argument
        /// shown, alongside their MessagePack keys 72 to 74.
        /// </summary>
        [Key(72)]
        [VBusIgnore("10.29.0")]
        public string S3BucketSecretJson { get; set; }
        [Key(73)]
        [VBusIgnore("10.29.0")]
        public string S3BucketName { get; set; }
        
        [Key(74)]
        [VBusIgnore("10.29.0")]
        public bool SwitchToNewPortal { get; set; }

        [Key(75)]
        public bool WebViewerControlsEnabled { get; set; }

        /// <summary>
        /// Tests each listed boolean in turn: a true property contributes its AccountFeature bit
        /// widened to long, and a false one contributes 0L. OR-ing the terms and casting back gives
        /// the result. Example: with only VideoEnabled and AudioEnabled true, the result equals
        /// AccountFeature.VideoEnabled | AccountFeature.AudioEnabled. OptionFloatingLoginForm maps
        /// to the UseFloatingForms flag. Booleans not listed, such as IsActive, AnalyticsEnabled,
        /// StaffUser2fa and SwitchToNewPortal, never appear in the result, so a new switch needs
        /// its own term here to be reported.
        /// </summary>
        public AccountFeature GetAccountFeatures()
        {
            // Every term is a long, so the OR runs in 64-bit arithmetic before the single cast
            // back to the enum.
            return (AccountFeature)((VideoEnabled ? (long)AccountFeature.VideoEnabled : 0L) | (AudioEnabled ? (long)AccountFeature.AudioEnabled : 0L) | 
                   (ThumbnailScalingEnabled ? (long)AccountFeature.ThumbnailScalingEnabled : 0L) | 
                   (AllowDownloadSourceFile ? (long)AccountFeature.AllowDownloadSourceFile : 0L) | 
                   (RemoveProtectedFromDownloadedFiles ? (long)AccountFeature.RemoveProtectedFromDownloadedFiles : 0L) | 
                   (OptionFloatingLoginForm ? (long)AccountFeature.UseFloatingForms : 0L) | 
                   (NotificationSettingsEnabled ? (long)AccountFeature.NotificationSettingsEnabled : 0L) | 
                   (ManualLoginEnabled ? (long)AccountFeature.ManualLoginEnabled : 0L) | 
                   (IntegrationSettingsEnabled ? (long)AccountFeature.IntegrationSettingsEnabled : 0L) | 
                   (DisableTrialEmailNotification ? (long)AccountFeature.DisableTrialEmailNotification : 0L) | 
                   (StaffRolesEnabled ? (long)AccountFeature.StaffRolesEnabled : 0L) | 
                   (DocumentLimitEnabled ? (long)AccountFeature.DocumentLimitEnabled : 0L) | 
                   (ContentOpenLimitEnabled ? (long)AccountFeature.ContentOpenLimitEnabled : 0L) | 
                   (IPAddressLimitEnabled ? (long)AccountFeature.IPAddressLimitEnabled : 0L) | 
                   (LocationRestrictionsEnabled ? (long)AccountFeature.LocationRestrictionsEnabled : 0L) | 
                   (LocationPermitsEnabled ? (long)AccountFeature.LocationPermitsEnabled : 0L) | 
                   (DocVersioningEnabled ? (long)AccountFeature.DocVersioningEnabled : 0L) | 
                   (DownloadToPrintEnabled ? (long)AccountFeature.DownloadToPrintEnabled : 0L) | 
                   (LegacyDrmPolicyExpiryHandlingEnabled ? (long)AccountFeature.LegacyDrmPolicyExpiryHandlingEnabled : 0L) | 
                   (SSOSettingsEnabled ? (long)AccountFeature.SSOSettingsEnabled : 0L) | 
                   (FlattenToImageEnabled ? (long)AccountFeature.FlattenToImageEnabled : 0L) | 
                   (WvImageSlicingEnabled ? (long)AccountFeature.WvImageSlicingEnabled : 0L) | 
                   (LimitAnnotationHighlightText ? (long)AccountFeature.LimitAnnotationHighlightText : 0L) | 
                   (AdminSsoEnabled ? (long)AccountFeature.AdminSsoEnabled : 0L) | 
                   (EndUserLimitCapEnabled ? (long)AccountFeature.EndUserLimitCapEnabled : 0L) | 
                   (WebViewerControlsEnabled ? (long)AccountFeature.WebViewerControlsEnabled : 0L));
        }
    }
}
