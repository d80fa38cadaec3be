/*
 * Describes one access policy: its id and name, usage limits for computers, IP addresses,
 * documents, opens, prints and concurrent users, absolute and relative expiry, offline duration,
 * location lists, viewer flags and audit fields. MessagePack serializes it by integer key. Each
 * Key number is therefore part of the stored form and must keep its meaning once data exists, and
 * a new member takes the next free number, 33. Most limits are nullable, so null stays distinct
 * from zero. The class also exposes DateNotSet and the constant NotSet (-1), which nothing in the
 * class itself reads.
 */
using MessagePack;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Brisalia.Commons.Json;
using KeyAttribute = MessagePack.KeyAttribute;

namespace Brisalia.Auth.Contracts
{
    [MessagePackObject]
    public class AccessPolicy
    {
        public static DateTime DateNotSet = new DateTime(1900, 01, 01);
        public const int NotSet = -1;


        [Key(0)]
        public Guid Id { get; set; }

        [Key(1)]
        [Required]
        public string Name { get; set; }

        [Key(2)]
        public int? ComputersMax { get; set; }

        [Key(3)]
        public int? PdfLimit { get; set; }

        [Key(4)]
        public int? BrowserLimit { get; set; }

        [Key(5)]
        public int? IpAddressesMax { get; set; }

        /// <summary>
        /// IgnoredIpAddresses and RestrictedIpAddresses are each a single string, while the
        /// location rules are lists.
        /// </summary>
        [Key(6)]
            public string IgnoredIpAddresses { get; set; }
            [Key(7)]
            public DateTime? Expiry { get; set; }

        /// <summary>
        /// RelativeExpiryInDays and RelativeExpiry (key 22) are separate fields, and nothing here
        /// keeps them in agreement. The same holds for OfflineDurationinDays and OfflineDuration.
        /// </summary>
        [Key(8)]
        public long? RelativeExpiryInDays { get; set; }


        [Key(9)]
        public long? OfflineDurationinDays { get; set; }

        /// <summary>
        /// StartDate is not nullable, so an unset value is DateTime.MinValue.
        /// </summary>
        [Key(10)]
        public DateTime StartDate { get; set; }

        [Key(11)]
        public int? DocumentLimit { get; set; }

        [Key(12)]
        public int? OpenLimit { get; set; }

        [Key(13)]
        public int? PrintLimit { get; set; }

        [Key(14)]
        public int? WebPrintLimit { get; set; }

        [Key(15)]
        public bool? AnnotationsAllowed { get; set; }

        [Key(16)]
        public WebViewerDocPolicy WebViewerDocPolicyOverride { get; set; }

        [Key(17)]
        public bool? SetAsGlobal { get; set; }

        [Key(18)]
        public string CustomField { get; set; }

        [Key(19)]
        public bool? AllowDownloadSourceFile { get; set; }

        [Key(20)]
        public List<string> LocationRestrictions { get; set; }

        [Key(21)]
        public List<string> LocationPermits { get; set; }

        /// <summary>
        /// The converter applies only to Newtonsoft JSON. MessagePack ignores this attribute.
        /// </summary>
        [Key(22)]
        [Newtonsoft.Json.JsonConverter(typeof(NullableTimeSpanFormat))]
        public TimeSpan? RelativeExpiry { get; set; }

        [Key(23)]
        [Newtonsoft.Json.JsonConverter(typeof(NullableTimeSpanFormat))]
        public TimeSpan? OfflineDuration { get; set; }

        [Key(24)]
        public DateTime CreatedOn { get; set; }

        [Key(25)]
        public string CreatedBy { get; set; }

        [Key(26)]
        public DateTime? ModifiedOn { get; set; }

        [Key(27)]
        public string ModifiedBy { get; set; }

        [Key(28)]
        public bool IsWebAccessibilityEnabled { get; set; }

        [Key(29)]
        public bool AllowProtectedDownload { get; set; }

        [Key(30)]
            public bool AllowAnnotationViewing { get; set; }
            [Key(31)]
            public int? ConcurrentUsersLimit { get; set; }

            [Key(32)]
            public string RestrictedIpAddresses { get; set; }
        }
}
