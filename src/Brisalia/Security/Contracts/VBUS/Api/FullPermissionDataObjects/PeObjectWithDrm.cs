/*
 * Base for MessagePack records that carry a DRM policy: the policy is serialized as one nested
 * object at key 0, and the base class exposes each non-obsolete policy field as a pass-through
 * property. Those properties are IgnoreMember, so they add nothing to the serialized form and hold
 * no state of their own; reads and writes go straight to Policy. The protected constructor creates
 * the policy with nullable true, so a fresh derived object starts with null limits instead of -1
 * sentinels.
 */
using System;
using MessagePack;
using Brisalia.Auth.Contracts;
using Brisalia.Commons.Web.Contracts;
using Brisalia.ppdf.Contracts;

namespace Brisalia.Security.Contracts.VBUS.Api.FullPermissionDataObjects
{
    [MessagePackObject]
    public class PeObjectWithDrm
    {
        /// <summary>
        /// Protected, so only derived types such as groups, readers and access policies get
        /// instantiated.
        /// </summary>
        protected PeObjectWithDrm() { Policy = new PeDrmPolicy(true); }

        /// <summary>
        /// Every forwarding property dereferences this, so setting it to null makes them and
        /// HasPolicy throw NullReferenceException.
        /// </summary>
        [Key(0)]
        public PeDrmPolicy Policy { get; set; }

        /// <summary>
        /// Delegates unchanged; with the nullable policy from the constructor, a null ComputersMax
        /// differs from -1, so a freshly built object reports true.
        /// </summary>
        public bool HasPolicy(AccountFeature accountFeatures, AnnotationSharingType annotationSharingType)
        {
            return Policy.HasPolicy(accountFeatures, annotationSharingType);
        }

        /// <summary>
        /// Pass-through: getting or setting here reads or writes the same value in Policy, so a
        /// derived object and its Policy never disagree.
        /// </summary>
        [IgnoreMember]
        public int? ComputersMax { get => Policy.ComputersMax; set => Policy.ComputersMax = value; }

        [IgnoreMember]
        public int? PdfLimit { get => Policy.PdfLimit; set => Policy.PdfLimit = value; }

        [IgnoreMember]
        public int? BrowserLimit { get => Policy.BrowserLimit; set => Policy.BrowserLimit = value; }

        [IgnoreMember]
        public long? OfflineDuration { get => Policy.OfflineDuration; set => Policy.OfflineDuration = value; }

        [IgnoreMember]
        public DateTime? Expiry { get => Policy.Expiry; set => Policy.Expiry = value; }

        /// <summary>
        /// StartDate is non-nullable in both places, so this forwarder cannot express an unset date
        /// except by a date in the 1899 to 1900 range that HasPolicy ignores.
        /// </summary>
        [IgnoreMember]
        public DateTime StartDate { get => Policy.StartDate; set => Policy.StartDate = value; }

        [IgnoreMember]
        public int? IpAddressesMax { get => Policy.IpAddressesMax; set => Policy.IpAddressesMax = value; }

        [IgnoreMember]
        public string IgnoredIpAddresses { get => Policy.IgnoredIpAddresses; set => Policy.IgnoredIpAddresses = value; }
        [IgnoreMember]
        public string RestrictedIpAddresses { get => Policy.RestrictedIpAddresses; set => Policy.RestrictedIpAddresses = value; }

        [IgnoreMember]
        public int? DocumentLimit { get => Policy.DocumentLimit; set => Policy.DocumentLimit = value; }

        [IgnoreMember]
        public long? RelativeExpiry { get => Policy.RelativeExpiry; set => Policy.RelativeExpiry = value; }

        [IgnoreMember]
        public int? OpenLimit { get => Policy.OpenLimit; set => Policy.OpenLimit = value; }

        [IgnoreMember]
        public int? PrintLimit { get => Policy.PrintLimit; set => Policy.PrintLimit = value; }
        [IgnoreMember]
        public int? WebPrintLimit { get => Policy.WebPrintLimit; set => Policy.WebPrintLimit = value; }

        [IgnoreMember]
        public bool? AnnotationsAllowed { get => Policy.AnnotationsAllowed; set => Policy.AnnotationsAllowed = value; }

        [IgnoreMember]
        public string LocationRestrictions { get => Policy.LocationRestrictions; set => Policy.LocationRestrictions = value; }

        [IgnoreMember]
        public string LocationPermits { get => Policy.LocationPermits; set => Policy.LocationPermits = value; }

        [IgnoreMember]
        public bool? WebViewer__AllowPrint { get => Policy.WebViewer__AllowPrint; set => Policy.WebViewer__AllowPrint = value; }

        [IgnoreMember]
        public bool? WebViewer__AllowCopy { get => Policy.WebViewer__AllowCopy; set => Policy.WebViewer__AllowCopy = value; }

        [IgnoreMember]
        public bool? WebViewer__AllowWebPrint { get => Policy.WebViewer__AllowWebPrint; set => Policy.WebViewer__AllowWebPrint = value; }

        [IgnoreMember]
        public bool? AllowDownloadSourceFile { get => Policy.AllowDownloadSourceFile; set => Policy.AllowDownloadSourceFile = value; }

        [IgnoreMember]
        public WebViewerFeature WebViewerFeatures { get => Policy.WebViewerFeatures; set => Policy.WebViewerFeatures = value; }

        
        [IgnoreMember]
        public bool AllowAnnotationViewing { get => Policy.AllowAnnotationViewing; set => Policy.AllowAnnotationViewing = value; }
        

        [IgnoreMember]
        public int? ConcurrentUsersLimit { get => Policy.ConcurrentUsersLimit; set => Policy.ConcurrentUsersLimit = value; }
    }
}
