/*
 * Holds the header and cookie names that carry session, account and API credentials.
 */
namespace Brisalia.ppdf.Contracts
{
    public static class Authentication
    {
        public const string API_SESSION_TOKEN = "X-VITR-SESSION-TOKEN";
        public const string API_ACCOUNT_TOKEN = "X-VITR-ACCOUNT-TOKEN";
        public const string API_KEY = "X-VITR-API-KEY";
        public const string WV_API_KEY = "X-VITR-WV-API";
        public const string TOKEN_COOKIE_NAME = "VITR-SESSION";
        /// <summary>
        /// The WebSocket subprotocol header is the name used here for authorization.
        /// </summary>
        public const string AUTHORIZATION = "Sec-WebSocket-Protocol";
    }
}
