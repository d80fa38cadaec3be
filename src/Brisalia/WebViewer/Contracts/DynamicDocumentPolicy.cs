/*
 * Per-document viewer permissions. Allow flags grant features and Disable flags switch individual
 * tools off; it also holds a screen-capture level, offline limits, watermarks and an events
 * string.
 */
namespace Brisalia.WebViewer.Contracts
{
    using System;
    using System.Collections.Generic;
    using Brisalia.ppdf.Contracts;

    public class DynamicDocumentPolicy
    {
        /// <summary>
        /// Every bool in this class defaults to false, so a newly created policy grants no Allow
        /// capability and switches off no Disable feature.
        /// </summary>
        public bool AllowPrint { get; set; }
        public bool AllowCopy { get; set; }
        public bool AllowAnnotations { get; set; }
        public bool AllowCache { get; set; }
        public bool AllowAccessibility { get; set; }

        public bool AllowWebPrint { get; set; }

        public bool DisableBookmarks { get; set; }
        public bool DisableSearch { get; set; }
        public bool DisablePageRangePrint { get; set; }
        public bool DisableRotations { get; set; }
        public bool DisableFreeHandAnnotations { get; set; }
        public bool DisableTextAnnotations { get; set; }
        public bool DisableTextDecorationAnnotations { get; set; }
        public bool DisableNoteAnnotations { get; set; }
        public bool DisableShapeAnnotations { get; set; }
        public bool DisableMeasureTools { get; set; }
        public ScreenCaptureLevel PreventScreenCapture { get; set; }
        /// <summary>
        /// Both offline limits are nullable, so each one can be left unset independently of the
        /// other.
        /// </summary>
        public DateTime? OfflineExpiryDate { get; set; }
        public int? OfflineDays { get; set; }

        public List<Watermark> Watermarks { get; set; }

        public string Events { get; set; }
    }
}
