/*
 * Describes a watermark: when its content is set, its font, color and opacity, its position and
 * size box, its rotation, text, skipped pages and alignment. Required marks the fields that data
 * annotation validation rejects when missing.
 */
using System.ComponentModel.DataAnnotations;

namespace Brisalia.ppdf.Contracts.Injector
{
    using System;

    public class Watermark
    {
        /// <summary>
        /// These constants are the values expected in SetContentAt; the two processing-time values
        /// are the ones IsTrueWatermark checks.
        /// </summary>
        public const string WATERMARK_SET_AT_DOCUMENT_UNLOCK_TIME = "DocumentUnlockTime";
        public const string WATERMARK_SET_AT_DOCUMENT_UNLOCK_TIME_SOCIAL = "DocumentUnlockTimeSocial";
        public const string LEGACY_WATERMARK_SET_AT_DOCUMENT_PROCESSING_TIME = "LegacyDocumentProcessingTime";
        public const string WATERMARK_SET_AT_DOCUMENT_PROCESSING_TIME = "DocumentProcessingTime";
        public virtual Guid Id { get; set; }
        [Required]
        public virtual string SetContentAt { get; set; }
        [Required]
        public virtual string FontName { get; set; }
        public virtual double? FontSize { get; set; }
        [Required]
        public virtual string Color { get; set; }
        /// <summary>
        /// Because Opacity is nullable, Required can catch a missing value, where a plain decimal
        /// would silently default to 0.
        /// </summary>
        [Required]
        public virtual decimal? Opacity { get; set; }
        public virtual decimal PositionX { get; set; }
        public virtual decimal PositionY { get; set; }
        public virtual decimal Width { get; set; }
        public virtual decimal Height { get; set; }
        public virtual int Rotation { get; set; }
        [Obsolete]
        public virtual bool? Repeat { get; set; }
        public virtual string TextualContent { get; set; }
        public virtual string SkipPages { get; set; }

        /// <summary>
        /// True only when SetContentAt equals either processing-time constant, ignoring case. For
        /// example, "documentprocessingtime" gives true, while "DocumentUnlockTime" or null gives
        /// false.
        /// </summary>
        public virtual bool IsTrueWatermark =>
            LEGACY_WATERMARK_SET_AT_DOCUMENT_PROCESSING_TIME.Equals(SetContentAt, StringComparison.OrdinalIgnoreCase) ||
            WATERMARK_SET_AT_DOCUMENT_PROCESSING_TIME.Equals(SetContentAt, StringComparison.OrdinalIgnoreCase);

        public virtual string CustomField { get; set; }
        public virtual WatermarkAlignment Alignment { get; set; }
    }
}
