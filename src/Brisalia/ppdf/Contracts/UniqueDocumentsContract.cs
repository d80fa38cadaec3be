using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Newtonsoft.Json;

namespace Brisalia.ppdf.Contracts
{
    /// <summary>
    /// Access limits for one unique copy; each limit is nullable.
    /// </summary>
    public class UniqueDocAccessOverride
    {
        public int? ComputersMax { get; set; }

        public int? IpAddressesMax { get; set; }

        public string IgnoredIpAddresses { get; set; }

        /// <summary>
        /// Required but nullable, so validation rejects a missing value instead of reading it as
        /// zero.
        /// </summary>
        [Required]
        public int? ExpiryInMins { get; set; }

        /// <summary>
        /// Specifies the relative date in days from when the Unique file was downloaded
        /// </summary>
        public long? RelativeExpiryInDays { get; set; }

        /// <summary>
        /// Specifies for how many days a user can use this Unique file when being offline.
        /// </summary>
        public long? OfflineDurationinDays { get; set; }

        [Obsolete]
        public int? DocumentLimit { get; set; }

        public int? OpenLimit { get; set; }

        // added support for geolocation
        public List<string> LocationRestrictions { get; set; }

        public List<string> LocationPermits { get; set; }
    }
}
