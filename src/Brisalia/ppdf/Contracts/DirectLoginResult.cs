/*
 * Returns the session token issued by a direct login, its expiry, and the account it belongs to.
 */
using System;

namespace Brisalia.ppdf.Contracts
{
    public class DirectLoginResult
    {
        public Guid SessionToken { get; set; }
        public DateTime SessionExpiry { get; set; }
        public Guid AccountId { get; set; }
    }
}
