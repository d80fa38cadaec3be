/*
 * Holds unlock counts for the past 30, 90 and 365 days, plus an optional reader limit.
 */
namespace Brisalia.Auth.Contracts
{
    public class AccountUnlocksInfo
    {
        public int Past365Days { get; set; }
        public int Past30Days { get; set; }
        public int Past90Days { get; set; }
        public int? ReaderLimit { get; set; }
    }
}
