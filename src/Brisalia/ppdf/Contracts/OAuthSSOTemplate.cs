/*
 * Holds one OAuth single sign-on setup: the token, user-info and authentication URLs, the scope,
 * and the sign-in icon and text. It also holds the result type, the identity field name, and
 * whether the access token goes in a header.
 */
using System;

namespace Brisalia.ppdf.Contracts
{
    public class OAuthSSOTemplate
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string TokenUrl { get; set; }
        public string UserInfoUrl { get; set; }
        public string AuthenticationUrl { get; set; }
        public string SignInIcon { get; set; }
        public string SignInText { get; set; }
        public string Scope { get; set; }
        public string OAuthResultType { get; set; }
        public string IdentityFieldName { get; set; }
        public bool AccessTokenInHeader { get; set; }
    }
}
