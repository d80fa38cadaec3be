/*
 * Identifies who a web request acts for: account and user ids, username, request scope and
 * security principal.
 */
using System;
using Brisalia.Commons.Security;

namespace Brisalia.Auth.Contracts
{
    public class WebRequestContext
    {
        public Guid AccountId { get; set; }
        public Guid UserId { get; set; }
        public string Username { get; set; }
        public WebRequestScope Scope { get; set; }
        public Principal Principal { get; set; }
    }
}
