/*
 * Cached session data for a user, serialized with MessagePack: the user's id and email, account
 * roles, accessible accounts, and the time at which this cached copy expires.
 */
using System;
using System.Collections.Generic;
using Brisalia.Commons.Security;
using Brisalia.ppdf.Contracts;
using MessagePack;

namespace Brisalia.ppdf.Contracts
{
    [MessagePackObject]
    public class SessionInfo
    {
        [Key(0)]
        public Guid UserId { get; set; }

        [Key(1)]
        public string UserEmail { get; set; }

        [Key(2)]
        public List<Role> AccountRoles { get; set; }

        [Key(3)]
        public List<Account> AccessibleAccounts { get; set; }

        [Key(4)]
        public DateTime CacheExpiry { get; set; }
    }
}
