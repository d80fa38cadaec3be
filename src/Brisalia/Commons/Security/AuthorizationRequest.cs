/*
 * Carries the app id, URL, HTTP method and optional origin of one request to the authorizators;
 * the constructor sets every value and nothing outside the class can change it.
 */
namespace Brisalia.Commons.Security
{
    public class AuthorizationRequest
    {
        public string AppId { get; private set; }
        public string Url { get; private set; }
        public string HttpMethod { get; private set; }
        public string Origin { get; private set; }

        public AuthorizationRequest(string appId, string url, string method, string origin = null)
        {
            AppId = appId;
            Url = url;
            HttpMethod = method;
            Origin = origin;
        }
    }
}
