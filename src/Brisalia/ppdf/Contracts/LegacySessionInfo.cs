/*
 * Session info in an older shape: the user's accounts, a staff user, and an API session holding a
 * Guid token and its expiry time.
 */
using System.Collections.Generic;

namespace Brisalia.ppdf.Contracts
{
    public class LegacySessionInfo
    {
        public List<Account> Accounts { get; set; }

        public LegacyApiSession ApiSession { get; set; }

        public StaffUser User { get; set; }
    }

    public class LegacyApiSession
    {
        public System.Guid Token { get; set; }
        public System.DateTime Expiry { get; set; }
    }
}
