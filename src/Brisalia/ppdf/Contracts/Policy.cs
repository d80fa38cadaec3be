using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System;

namespace Brisalia.ppdf.Contracts
{
    /// <summary>
    /// One page of results. TotalRecords counts matches across all pages, not just the items in
    /// Results.
    /// </summary>
    public class PagedContract<T> : IPaged<T>
    {
        public IEnumerable<T> Results { get; set; }
        [Required]
        public int TotalRecords { get; set; }
    }

    /// <summary>
    /// Rules applied to a document or folder: printing, copying, annotations, screen capture,
    /// watermarks, offline use and conversion settings.
    /// </summary>
    public class Policy
    {
        public Guid Id { get; set; }

        [Required]
        public string Name { get; set; }
        // For now, this should be one of UNIQUE, CROSSPLATFORM or OFFICIAL
        //  If it's null then consider it  be UNIQUE  (in the old DRM, some users just had isUnique = false which meant official)
        [Required]
        public string Type { get; set; }
        /* ContentType here is a sort of special case - it's not a DB Ref, it's just a string.
         * If a Policy is being used to process a specific file extension, it'll be there - else it's just empty/null
         */
        [Required]
        public string ContentType { get; set; }

        /* PrintType: Should be one of:
         *  none
         *  low
         *  high
         *  injection
         *  inject_on_print
         */
        public string PrintType { get; set; }

        /// <summary>
        /// Nullable, so an unset value can be told apart from an explicit false.
        /// </summary>
        public bool? AllowCopy { get; set; }

        [Obsolete]
        public string PackageKey { get; set; }

        public Guid? FormId { get; set; }

        /* When this is true, it means the document or folder assigned to this Policy should ignore it's
         * Form settings and instead just use the system's built-in universal console login, regardless of
         * which Form belongs to it.
         */
        public bool AllowBuildInLoginTemplate { get; set; }

        // If this is set to true, username and password authentication should be treated as case sensitive
        public bool CaseSensitivePassword { get; set; }

        public ScreenCaptureLevel PreventScreenCapture { get; set; }

        public string AcroJsGosBehaviourType { get; set; }

        public string AcroJsGosUnlimitedBehaviourType { get; set; }

        public bool? DisableAnnotations { get; set; }

        /// <summary>
        /// Ids and objects are held in separate lists; nothing here keeps them in step.
        /// </summary>
        public List<Guid> WatermarkIds { get; set; }

        public List<Watermark> Watermarks { get; set; }

        [Obsolete]
        public int OfflineDays { get; set; }

        [Obsolete]
        public DateTime? ExpiryDate { get; set; }

        public bool AllowOfflineAccess { get; set; }

        //added new custom field to allow for the attaching of additional metadata
        public string CustomField { get; set; }

        public DateTime CreatedOn { get; set; }

        public int? VersionUsage { get; set; }

        // added spec for thumbnail policy
        public double ThumbnailScale { get; set; }

        public bool DontOptimizeImages { get; set; }

        /// <summary>
        /// Nullable, so an unset resolution differs from any number.
        /// </summary>
        public int? Resolution { get; set; }

        public bool LosslessConversion { get; set; }

        public bool ShowInPortal { get; set; }

        public bool ImageSlicingEnabled { get; set; }

        public int? FlattenToImage { get; set; }


    }
    /// <summary>
    /// Server reply to a form submit. TransactionTokens passes named permissions and values to the
    /// client under the keys defined below.
    /// </summary>
    public class FormSubmitResult
    {
        public const string TRANSACTION_TOKEN_USER_ID = "_userId_";
        public const string TRANSACTION_TOKEN_USER_NAME = "_userName_";

        // Annotation options

        /***
        *  Basic Markup permissions
        **/
        public const string TRANSACTION_TOKEN_ALLOW_ANNOTATIONS = "AllowAnnotations";
        /// <summary>
        /// These are dictionary keys. The values go in as strings, because TransactionTokens maps
        /// string to string.
        /// </summary>
        public const string TRANSACTION_TOKEN_ALLOW_PRINT = "AllowPrint";
        public const string TRANSACTION_TOKEN_ALLOW_WEB_PRINT = "AllowWebPrint";
        public const string TRANSACTION_TOKEN_ALLOW_COPY = "AllowCopy";

        public const string TRANSACTION_TOKEN_DISABLE_BOOKMARKS = "DisableBookmarks";
        public const string TRANSACTION_TOKEN_DISABLE_SEARCH = "DisableSearch";

        // Hides the "Current Page" and "Page Range" radio buttons in the print UI. Useful when combined with WatchFolderPaginationInPrintUI
        public const string TRANSACTION_TOKEN_DISABLE_PAGE_RANGE_PRINT = "DisablePageRangePrint";

        // Legacy - should no longer be used. Placeholder token subject to be removed.
        public const string TRANSACTION_TOKEN_DISABLE_ROTATIONS = "DisableRotations";

        /***
         * Advanced Markup permissions
         */

        /* Disables using the following tool types when users are annotating. Valid for config blob output only - does not block webviewer.
         * Example (except defaults): Strikethrough, Highlight, Underline, Squiggly */
        public const string TRANSACTION_TOKEN_DISABLE_TEXT_DECORATION_ANNOTATIONS = "DisableTextDecorationAnnotations";

        /* Disables using freehand annotations aka Highlight and Pen tools. You can disable both via PreventAnnotation property
         * (though this flag may be superceded by PreventAnnotation.prntOnly). */
        public const string TRANSACTION_TOKEN_DISABLE_FREE_HAND_ANNOTATIONS = "DisableFreeHandAnnotations";

        /* Disables text annotations, and all sub types - aka selecting text in a document, text editing and free text
         * boxes. You can disable via DisableTextAnnotations property
         * (though this flag may be superceded by prntOnly). */
        public const string TRANSACTION_TOKEN_DISABLE_TEXT_ANNOTATIONS = "DisableTextAnnotations";

        /* Disables ability to place notes, you can disable via DisableNoteAnnotations property
         * (though this flag may be superceded by prntOnly). */
        public const string TRANSACTION_TOKEN_DISABLE_NOTE_ANNOTATIONS = "DisableNoteAnnotations";

        /* Disables ones ability to create shape annotations, you can disable via DisableShapeAnnotations property
        * (though this flag may be superceded by prntOnly). */
        public const string TRANSACTION_TOKEN_DISABLE_SHAPE_ANNOTATIONS = "DisableShapeAnnotations";

        /* Old platform tokens, kept for backwards compatibility but crudely ignored */
        public const string TRANSACTION_TOKEN_DISABLE_MEASURE_ANNOTATIONS = "DisableMeasureTools";

        /// <summary>
        /// A new result denies by default: any path that never sets Result answers
        /// DoNotUnlockDocument. TransactionTokens starts empty, so entries can be added without a
        /// null check.
        /// </summary>
        public FormSubmitResult()
        {
            VersionNumber = "5.0.0"; // SDK set overrides this value
            Result = ResultAction.DoNotUnlockDocument;
            TransactionTokens = new Dictionary<string, string>();
        }

        public string VersionNumber { get; set; }

        public ResultAction? Result { get; set; }

        public bool AllowDownloadSourceFile { get; set; }

        public bool IsWebAccessibilityEnabled { get; set; }

        public string Message { get; set; }

        public string Url { get; set; }

        /// <summary>
        /// A TimeSpan defaults to zero when nothing sets it.
        /// </summary>
        public TimeSpan OfflineDuration { get; set; }

        public Dictionary<string, string> TransactionTokens { get; set; }

        public string CustomScript { get; set; }

        public string Checksum { get; set; }

        public string PasswordResetToken { get; set; }

        public bool TwoFaNeeded {  get; set; }
    }
}
