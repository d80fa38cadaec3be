/*
 * Holds one version of a document: its parent document and id, name, internal id and doc code,
 * viewer and download URLs, protection and encryption choices, stored file names, per-step
 * processing info, annotation shifts and video aspect ratio.
 */
using MessagePack;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Brisalia.Commons.VBUS.Api;
using Brisalia.ppdf.Contracts.Injector;
using Contracts = Brisalia.ppdf.Contracts;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace Brisalia.ppdf.Contracts
{
    public class Version : DocumentBase
    {
        /// <summary>
        /// Required does not reject Guid.Empty, since a non-nullable Guid is never null.
        /// </summary>
        [Required]
        public Guid DocumentId { get; set; }

        [Required]
        public Document Document { get; set; }

        [Required]
        public string Name { get; set; }

        [Required]
        public int InternalId { get; set; }

        [Required]
        public string DocCode { get; set; }

        [Obsolete]
        public string WebViewerType { get; set; }
        public string WebViewerUrl { get; set; }
        public string DownloadUrl { get; set; }
        public string ProtectionPassword { get; set; }
        public bool DoNotEncryptContents { get; set; }
        public bool EncryptOnlyEmbeddedFiles { get; set; }
        public string UniqueDocCopyId { get; set; }
        public string SkipPages { get; set; }

        /// <summary>
        /// Newtonsoft.Json leaves this password out of JSON output and ignores it on input.
        /// </summary>
        [JsonIgnore]
        public string WebViewerEncryptionPassword { get; set; }
        public string OriginalFileName { get; set; }
        public string RawFileName { get; set; }
        public string ProtectedFileName { get; set; }
        /// <summary>
        /// Keyed by ProcessingStep, so each step has at most one entry.
        /// </summary>
        public Dictionary<ProcessingStep, ProcessInfo> ProcessInfo { get; set; }
        public bool AsyncAPI { get; set; }
        public bool IsReplacement { get; set; }
        public List<AnnotationShift> AnnotationShifts { get; set; }
        public double? VideoAspectRatio { get; set; }
    }
}
