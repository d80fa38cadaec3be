/*
 * Holds a policy's DRM limits and viewer switches as a MessagePack record and decides whether any
 * of them actually restrict access. Unset values use sentinels, -1 for numeric limits and 1
 * January 1900 for dates, which the default constructor fills in; the nullable constructor leaves
 * them null instead. HasPolicy walks the fields in a fixed order and returns true at the first one
 * that differs from its unset value, with premium limits counting only when the account has the
 * matching feature.
 */
using System;
using MessagePack;
using Brisalia.Auth.Contracts;
using Brisalia.Commons.Web.Contracts;
using Brisalia.ppdf.Contracts;

namespace Brisalia.Security.Contracts.VBUS.Api.FullPermissionDataObjects
{
    [MessagePackObject]
    public class PeDrmPolicy
    {
        /// <summary>
        /// The parameterless form fills in sentinels, so a policy built this way gets false from
        /// HasPolicy until some field is changed.
        /// </summary>
        public PeDrmPolicy() : this(false) {}

        public PeDrmPolicy(bool nullable)
        {
            // With nullable true the numeric limits stay null and StartDate stays
            // DateTime.MinValue, the default of a non-nullable DateTime.
            if (!nullable)
            {
                ComputersMax = -1;
                PdfLimit = -1;
                BrowserLimit = -1;
                ConcurrentUsersLimit = -1;
                OfflineDuration = -1;
                Expiry = new DateTime(1900, 1, 1);
                StartDate = new DateTime(1900, 1, 1);
                IpAddressesMax = -1;
                DocumentLimit = -1;
                RelativeExpiry = -1;
                OpenLimit = -1;
                PrintLimit = -1;
                WebPrintLimit = -1;
            }
        }

        [Key(0)]
        public int? ComputersMax { get; set; }

        [Key(1)]
        public int? PdfLimit { get; set; }

        [Key(2)]
        public int? BrowserLimit { get; set; }

        [Key(3)]
        public long? OfflineDuration { get; set; }

        [Key(4)]
        public DateTime? Expiry { get; set; }

        [Key(5)]
        public DateTime StartDate { get; set; }

        [Key(6)]
        public int? IpAddressesMax { get; set; }

        [Key(7)]
        public string IgnoredIpAddresses { get; set; }

        [Key(8)]
        public int? DocumentLimit { get; set; }

        [Key(9)]
        public long? RelativeExpiry { get; set; }
        
        [Key(10)]
        public int? OpenLimit { get; set; }

        [Key(11)]
        public int? PrintLimit { get; set; }
        
        [Key(12)]
        public int? WebPrintLimit { get; set; }

        [Key(13)]
        public string LocationRestrictions { get; set; }

        [Key(14)]
        public string LocationPermits { get; set; }

        [Key(15)]
        public bool? AnnotationsAllowed { get; set; }

        [Key(16)]
        public bool? AllowDownloadSourceFile { get; set; }

        [Key(17)]
        public bool? WebViewer__AllowPrint { get; set; }

        [Key(18)]
        public bool? WebViewer__AllowCopy { get; set; }

        [Key(19)]
        public bool? WebViewer__AllowWebPrint { get; set; }

        /// <summary>
        /// Obsolete with error set to true makes any use a compile error, while the key keeps its
        /// slot in the serialized array.
        /// </summary>
        [Key(20)]
        [Obsolete("WebViewer__DisableBookmarks is now a flag of WebViewerFeatures, don't use it", true)]
        public bool? WebViewer__DisableBookmarks { get; set; }

        [Key(21)]
        [Obsolete("WebViewer__DisableSearch is now a flag of WebViewerFeatures, don't use it", true)]
        public bool? WebViewer__DisableSearch { get; set; }

        [Key(22)]
        [Obsolete("WebViewer__DisablePageRangePrint is now a flag of WebViewerFeatures, don't use it", true)]
        public bool? WebViewer__DisablePageRangePrint { get; set; }

        
        [Key(23)] 
        public bool AllowAnnotationViewing { get; set; }

        [Key(24)] 
        [Obsolete("WebViewer__DisableRotations is now a flag of WebViewerFeatures, don't use it", true)]
        public bool? WebViewer__DisableRotations { get; set; }

        [Key(25)] 
        public WebViewerFeature WebViewerFeatures { get; set; }

        [Key(26)]
        public int? ConcurrentUsersLimit { get; set; }



        [Key(27)]
        public string RestrictedIpAddresses { get; set; }

        /// <summary>
        /// Each numeric check uses lifted comparison, so a null limit also differs from -1 and
        /// counts as a restriction; for example, a policy made with nullable true returns true at
        /// the first check, on ComputersMax.
        /// </summary>
        public bool HasPolicy(AccountFeature accountFeatures, AnnotationSharingType annotationSharingType)
        {
            if (ComputersMax != -1)
                return true;
            if (PdfLimit != -1)
                return true;
            if (BrowserLimit != -1)
                return true;
            if (ConcurrentUsersLimit != -1)
                return true;
            if (OfflineDuration != -1)
                return true;
            if (IsSetDate(Expiry))
                return true;
            if (IsSetDate(StartDate))
                return true;
            if (RelativeExpiry != -1)
                return true;
            if (WebPrintLimit != -1)
                return true;
            //now check the premium features
            if (accountFeatures.HasFeature(AccountFeature.PrintingLimits))
                if (PrintLimit != -1)
                    return true;

            if (accountFeatures.HasFeature(AccountFeature.AllowDownloadSourceFile))
                if (AllowDownloadSourceFile == true)
                    return true;

            if (accountFeatures.HasFeature(AccountFeature.IPAddressLimitEnabled))
                if (IpAddressesMax != -1)
                    return true;
            if (accountFeatures.HasFeature(AccountFeature.DocumentLimitEnabled))
                if (DocumentLimit != -1)
                    return true;
            if (accountFeatures.HasFeature(AccountFeature.ContentOpenLimitEnabled))
                if (OpenLimit != -1)
                    return true;
            if (accountFeatures.HasFeature(AccountFeature.LocationRestrictionsEnabled))
                if (!String.IsNullOrEmpty(LocationRestrictions))
                    return true;
            if (accountFeatures.HasFeature(AccountFeature.LocationPermitsEnabled))
                if (!String.IsNullOrEmpty(LocationPermits))
                    return true;
            // Annotation viewing counts only when sharing is limited to own annotations; under any
            // other sharing type the flag is ignored.
            if (annotationSharingType == AnnotationSharingType.OnlyOwnAnnotations)
            {
                if (AllowAnnotationViewing)
                    return true;
            }
            // Placed last because it returns its outcome outright: with this feature on, the
            // result depends only on RestrictedIpAddresses being non-blank, and a check added
            // below it would run only when the feature is off.
            if (accountFeatures.HasFeature(AccountFeature.RestrictedIpAddresses))
            {
                return !String.IsNullOrWhiteSpace(RestrictedIpAddresses);
            }

            return false;
        }


        /// <summary>
        /// Treats null as set and any date in 1899 or 1900 as unset; for example 1900-01-01 gives
        /// false, while DateTime.MinValue, in year 1, gives true, so the StartDate left by the
        /// nullable constructor counts as set.
        /// </summary>
        private bool IsSetDate(DateTime? date)
        {
            if (date == null)
                return true;
            if (date.Value.Year > 1898 && date.Value.Year < 1901)
                return false;
            return true;
        }
    }
}
