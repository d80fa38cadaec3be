using System;
using System.Collections.Generic;
using Brisalia.Commons.Security;
using Brisalia.ppdf.Contracts;

namespace Brisalia.ppdf.Contracts
{
    public class SessionInfo
    {
        public Guid UserId { get; set; }

        public string UserEmail { get; set; }

        public List<Role> AccountRoles { get; set; }

        public List<Account> AccessibleAccounts { get; set; }

        public DateTime CacheExpiry { get; set; }
    }
}
