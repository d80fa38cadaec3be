/*
 * An HttpRequestException that also carries response data as a dynamic ResponseData; the text
 * passed to the base is built like "response 404 Not Found".
 */
using System.Net.Http;

namespace Brisalia.Commons.Client.Http
{
    public class HttpResponseException : HttpRequestException
    {
        public dynamic ResponseData { get; private set; }

        public HttpResponseException(HttpResponseMessage response, dynamic responseData)
            : base(response.RequestMessage, string.Format("response {0} {1}", (int)response.StatusCode, response.ReasonPhrase))
        {
            ResponseData = responseData;
        }
    }
}
