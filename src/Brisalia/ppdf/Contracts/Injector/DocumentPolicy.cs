/*
 * Bundles the rules applied to a protected document: policy type, print type, copy and annotation
 * rights, and password case sensitivity. It also covers watermarks, offline days and offline
 * access, expiry date, resolution and lossless conversion.
 */
namespace Brisalia.ppdf.Contracts.Injector
{
    using System;
    using System.Collections.Generic;

    public class DocumentPolicy
    {
        public DocumentPolicyType Type { get; set; }
        public PrintType PrintType { get; set; }
        public bool AllowCopy { get; set; }
        public string PackageKey { get; set; }
        public bool CaseSensitivePassword { get; set; }
        public string AcroJsGosBehaviourType { get; set; }
        public string AcroJsGosUnlimitedBehaviourType { get; set; }
        public bool AllowAnnotations { get; set; }
        /// <summary>
        /// WatermarkIds and Watermarks are separate lists, and nothing here keeps them in step.
        /// </summary>
        public virtual List<Guid> WatermarkIds { get; set; }
        public virtual List<Watermark> Watermarks { get; set; }
        public int OfflineDays { get; set; }
        public DateTime? ExpiryDate { get; set; }
        public bool LockOnSave { get; set; }
        public bool AllowBuildInLoginTemplate { get; set; }
        public int? Resolution { get; set; }
        public bool LosslessConversion { get; set; }
        public bool AllowOfflineAccess { get; set; }
    }
}
