/*
 * Defines per-account feature switches as a flags enum backed by long. Each member owns one bit,
 * so any set of enabled features fits in one 64-bit value, and None (0) means no feature is on.
 */
using System;

namespace Brisalia.ppdf.Contracts
{
    /// <summary>
    /// Every member is a distinct power of two, so features combine with bitwise OR and are tested
    /// with a mask or HasFlag. For example, VideoEnabled | AudioEnabled is 1 + 2 = 3, and 3 &amp;
    /// ThumbnailScalingEnabled is 0.
    /// </summary>
    [Flags]
    public enum AccountFeature : long
    {
        None = 0,
        VideoEnabled = 1L << 0, //1
        AudioEnabled = 1L << 1, //2
        ThumbnailScalingEnabled = 1L << 2, //4
        AllowDownloadSourceFile = 1L << 3, //8
        RemoveProtectedFromDownloadedFiles = 1L << 4, //16
        UseFloatingForms = 1L << 5, //32
        NotificationSettingsEnabled = 1L << 6, //64
        /// <summary>
        /// Marked obsolete with error set to true, so any reference fails to compile, while bit 128
        /// keeps a name and no new member takes it.
        /// </summary>
        [Obsolete("IsWebAccessibilityEnabled has been replaced with WebViewerControlsEnabled. Do not use it anymore.", true)]
        IsWebAccessibilityEnabled = 1L << 7, //128
        ManualLoginEnabled = 1L << 8, //256
        IntegrationSettingsEnabled = 1L << 9,//512
        DisableTrialEmailNotification = 1L << 10,//1024
        StaffRolesEnabled = 1L << 11,//2048
        DocumentLimitEnabled = 1L << 12,//4096
        ContentOpenLimitEnabled = 1L << 13,//8192
        IPAddressLimitEnabled = 1L << 14,//16384
        LocationRestrictionsEnabled = 1L << 15,//32768
        LocationPermitsEnabled = 1L << 16, //65536
        [Obsolete("AdvancedClearUse is now enabled for everyone, don't use it", true)]
        AdvancedClearUseEnabled = 1L << 17, //131072
        DocVersioningEnabled = 1L << 18, //262144
        LegacyDrmPolicyExpiryHandlingEnabled = 1L << 19,//524288
        DownloadToPrintEnabled = 1L << 20, //1048576
        SSOSettingsEnabled = 1L << 21, //2097152
        [Obsolete("AnnotationViewingEnabled has been replaced with WebViewerControlsEnabled. Do not use it anymore.", true)]
        AnnotationViewingEnabled = 1L << 22, //4194304
        WvImageSlicingEnabled = 1L << 23, //8388608
        FlattenToImageEnabled = 1L << 24, //16777216
        LimitAnnotationHighlightText = 1L << 25,//33554432
        AdminSsoEnabled = 1L << 26,//67108864
        EndUserLimitCapEnabled = 1L << 27, //134217728
        WebViewerControlsEnabled = 1L << 28, //268435456
        PrintingLimits = 1L << 29, //536870912
        /// <summary>
        /// The next free bit is 1L &lt;&lt; 31; with a long base, shifts up to 62 stay positive.
        /// </summary>
        RestrictedIpAddresses = 1L << 30, //1073741824
        
    }
}
