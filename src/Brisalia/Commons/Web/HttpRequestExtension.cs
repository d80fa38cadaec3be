/*
 * Extension methods that find a client address for either a System.Web request or a Web API
 * message. The Web API overload reuses the System.Web path when the message carries an ASP.NET
 * context. Otherwise it reads the address from the remote endpoint property, and it falls back to
 * an empty string.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Web;
using System.Web.Http;

namespace Brisalia.Commons.Web
{
    public static class HttpRequestExtension
    {
        private const string HTTP_CONTEXT_KEY = "MS_HttpContext";
        private const string REMOTE_END_POINT_KEY = "System.ServiceModel.Channels.RemoteEndpointMessageProperty";
        private const string HTTP_VIA_KEY = "HTTP_VIA";
        private const string HTTP_X_FORWARDED_FOR_KEY = "HTTP_X_FORWARDED_FOR";
        private const string REMOTE_ADDR_KEY = "REMOTE_ADDR";

        public static string GetClientIp(this HttpRequestBase request)
        {
            var variables = request.ServerVariables;
            // the forwarded address is taken only from a proxy on this machine: any client can send Via and X-Forwarded-For
            var fromLocalProxy = IPAddress.TryParse(variables[REMOTE_ADDR_KEY], out var peer) && IPAddress.IsLoopback(peer);
            return fromLocalProxy && variables[HTTP_VIA_KEY] != null ? variables[HTTP_X_FORWARDED_FOR_KEY] : variables[REMOTE_ADDR_KEY];
        }
        
        public static string GetClientIp(this HttpRequestMessage request)
        {
            // This property is present when the message is hosted under ASP.NET.
            if (request.Properties.ContainsKey(HTTP_CONTEXT_KEY))
            {
                var httpRequest = ((HttpContextBase) request.Properties[HTTP_CONTEXT_KEY]).Request;
                return GetClientIp(httpRequest);
            }
            if (request.Properties.ContainsKey(REMOTE_END_POINT_KEY))
            {
                // The property is read through dynamic, so Address is resolved at run time.
                dynamic remoteEndpointMessageProperty = request.Properties[REMOTE_END_POINT_KEY];
                if (remoteEndpointMessageProperty != null)
                {
                    return remoteEndpointMessageProperty.Address;
                }
            }
            // This path returns an empty string, while the System.Web path can return null when
            // REMOTE_ADDR is missing.
            return string.Empty;
        }
    }
 }
