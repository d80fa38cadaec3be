/*
 * One event recorded while offline, with its name, its time and the number of offline days
 * remaining.
 */
using System;

namespace Brisalia.ppdf.Contracts
{
    public class OfflineEvent
    {
        public string Name { get; set; }
        public DateTime Timestamp { get; set; }
        public int RemainingOfflineDays { get; set; }
    }
}
