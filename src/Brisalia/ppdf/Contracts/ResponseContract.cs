/*
 * Reply to a response step: a server hash, an API session token with its expiry, the available
 * accounts, user details, and whether two-factor login is enforced. Account, Session and UserInfo
 * are nested types, so inside ResponseResponse the name Account means the nested class and not any
 * other Account type in the namespace.
 */
using System;
using System.Collections.Generic;

namespace Brisalia.ppdf.Contracts
{
    public class ResponseResponse
    {
        /// <summary>
        /// Private, so code outside the class must supply all five values through the public
        /// constructor.
        /// </summary>
        private ResponseResponse() { }

        public ResponseResponse(
            string serverHash,
            Session apiSession,
            IEnumerable<Account> accounts,
            UserInfo userInfo,
            bool enforce2FA)
        {
            ServerHash = serverHash;
            ApiSession = apiSession;
            Accounts = accounts;
            User = userInfo;
            Enforce2FA = enforce2FA;
        }

        public string ServerHash { get; set; }

        public Session ApiSession { get; set; }

        public IEnumerable<Account> Accounts { get; set; }

        public UserInfo User { get; set; }

        public bool Enforce2FA { get; set; }

        public class Account
        {
            public Guid Id { get; set; }

            public string Name { get; set; }

            public bool WebViewerDocEncryptionEnabled { get; set; }

            public bool AllowUserDefinedWebViewerEncryptionPassword { get; set; }

            public string AccountType { get; set; }

            public bool AnalyticsEnabled { get; set; }

            /// <summary>
            /// Nullable; null means no viewer type is set for the account.
            /// </summary>
            public WebViewerType? WebViewerType { get; set; }
        }

        /// <summary>
        /// Same shape as LegacyApiSession, a Guid token and an expiry time, but a separate type.
        /// </summary>
        public class Session
        {
            public Guid Token { get; set; }

            public DateTime Expiry { get; set; }
        }

        public class UserInfo
        {
            public Guid Id { get; set; }

            public string FirstName { get; set; }

            public string LastName { get; set; }

            public string Email { get; set; }

            public bool IsFirstLogin { get; set; }

            public bool HasDocument { get; set; }

            public bool IsApiUser { get; set; }
        }
    }
}
