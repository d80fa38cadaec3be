/*
 * Bundles an account with its document count, storage used and its most recent staff login and
 * when it happened.
 */
using System;

namespace Brisalia.ppdf.Contracts
{
    public class AccountInfo
    {
        public Account Account { get; set; }
        public int DocumentsCount { get; set; }
        public long StorageUsed { get; set; }
        public StaffUser LastLoggedInStaffUser { get; set; }
        public DateTime? LastLoggedInStaffUserDate { get; set; }
    }
}
