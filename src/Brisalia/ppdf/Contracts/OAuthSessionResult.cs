/*
 * Returns an OAuth session: its token, expiry, current account id, the accounts available, and the
 * signed-in user's username and first and last names.
 */
using System;
using System.Collections.Generic;

namespace Brisalia.ppdf.Contracts
{
    public class OAuthUser
    {
        public string Username { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }

    public class OAuthSessionResult
    {
        public Guid SessionToken { get; set; }
        public DateTime SessionExpiry { get; set; }
        public Guid AccountId { get; set; } 
        public List<Account> Accounts { get; set; }
        public OAuthUser User{get;set;}

    }
}
