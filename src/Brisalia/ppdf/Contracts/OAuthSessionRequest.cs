/*
 * Asks for an OAuth session using an API key, domain, staff user name and application id.
 */
namespace Brisalia.ppdf.Contracts
{
    public class OAuthSessionRequest
    {

        public string ApiKey { get; set; }
        public string Domain { get; set; }
        public string StaffUserName { get; set; }

        public string ApplicationId { get; set; }
    }
}
