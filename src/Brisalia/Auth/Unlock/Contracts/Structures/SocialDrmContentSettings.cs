/*
 * Holds optional DRM limits for content and converts stored tick counts into an offline expiry
 * date, treating -1 and null as not set.
 */
using System;
using System.Collections.Generic;

namespace Brisalia.Auth.Unlock.Contracts.Structures
{
    public class SocialDrmContentSettings
    {
        public DateTime? StartDate { get; set; }
        public DateTime? ExpiryDate { get; set; }
        public TimeSpan? RelativeExpiry { get; set; }
        public TimeSpan? OfflineDuration { get; set; }
        public int? IpAddressesMax { get; set; }
        public string IgnoredIpAddresses { get; set; }
        public string RestrictedIpAddresses { get; set; }
        public List<string> LocationRestrictions { get; set; }
        public List<string> LocationPermits { get; set; }

        /// <summary>
        /// Null or -1 returns null, zero or any other negative count returns DateTime.MinValue, and
        /// positive counts give now plus the duration. Example: 864000000000 ticks, one day, gives
        /// UtcNow plus one day; -5 gives MinValue.
        /// </summary>
        public static DateTime? GetOfflineExpiryDate(long? duration)
        {
            TimeSpan? ts = FromTicksToTimeSpan(duration);
            if (ts != null)
            {
                if (ts?.Ticks > 0)
                {
                    // DateTime.UtcNow + ts overflows when the duration is as large as
                    // TimeSpan.MaxValue.Ticks, so only smaller durations are added.
                    if (ts?.Ticks < TimeSpan.MaxValue.Ticks)
                        return DateTime.UtcNow + ts;

                    // All other cases are considered as perpetual
                    return DateTime.MaxValue;
                }

                return DateTime.MinValue;
            }
            return null;
        }

        /// <summary>
        /// -1 is treated like null; any other value, including zero, becomes a TimeSpan.
        /// </summary>
        public static TimeSpan? FromTicksToTimeSpan(long? ticks)
        {
            return (ticks != null && ticks != -1 ? TimeSpan.FromTicks((long)ticks) : (TimeSpan?)null);
        }
    }
}
