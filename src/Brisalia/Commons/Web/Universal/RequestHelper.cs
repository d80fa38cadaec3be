/*
 * Holds extension helpers that read headers, cookies and query values and write cookies for two
 * request stacks: Web API HttpRequestMessage/HttpResponseMessage and System.Web
 * HttpRequestBase/HttpResponseBase. The two Wrap overloads build the adapters that expose either
 * stack as one IRequestContext. On the System.Web side, cookie values are URL-encoded when written
 * and decoded when read. The Web API side passes values through unchanged. The principal region
 * keeps the current user on the thread, in the request properties and in HttpContext. It also
 * saves the previous IIS user under IISPrincipalKey so GetIISPrincipal can return it.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web;
using Brisalia.Commons.Security;
using System.Net.Http.Headers;

namespace Brisalia.Commons.Web.Universal
{
    public static class RequestHelper
    {
        /// <summary>
        /// Matches four dot-separated groups of one to three digits; the octet values themselves
        /// are not range-checked.
        /// </summary>
        private static readonly Regex IP_REGEX = new Regex(@"\b\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}\b");

        private const string HEADER_IF_MODIFIED_SINCE = "If-Modified-Since";
        private const string VERSION_PARAMETER = "version";
        private const string PrincipalKey = "MS_UserPrincipal";
        /// <summary>
        /// https://msdn.microsoft.com/en-us/library/windows/apps/dn591587.aspx#Search_Security_Netcharms
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public static string GetCookieHost(Uri uri)
        {
            var host = uri.Host;
            if (host.Count(c => c == '.') < 2 || IP_REGEX.IsMatch(host))
            {
                return null;
            }

            var hostParts = host.Split('.');
            return "." + hostParts[hostParts.Length - 2] + "." + hostParts[hostParts.Length - 1];
        }

        public static string GetHeaderValue(this HttpRequestMessage request, string key)
        {
            // The key match is case-insensitive. When nothing matches, FirstOrDefault returns a
            // default pair whose Key is null, which the check below relies on. Only the first
            // value of a multi-valued header is returned.
            var headers = request.Headers.Where(h => string.Equals(h.Key, key, StringComparison.InvariantCultureIgnoreCase));
            var header = headers.FirstOrDefault();
            if (header.Key != null && header.Value.Any())
            {
                return header.Value.First();
            }

            return null;
        }

        public static string GetHeaderValue(this HttpRequestBase request, string key)
        {
            // Tries a direct lookup first and falls back to a case-insensitive scan of all keys
            // only when that returns null.
            var result = request.Headers[key];
            if (result == null)
            {
                var headerKey = request.Headers.AllKeys.Where(header => string.Equals(header, key, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                if (headerKey != null)
                {
                    result = request.Headers[headerKey];
                }
            }

            return result;
        }

        public static void SetCookie(this HttpResponseMessage response, string name, string value, string path, string domain = null, DateTime? expiry = null)
        {
            // The value is stored as given, without URL encoding, matching the undecoded read in
            // the HttpRequestMessage GetCookieValue.
            var cookie = new CookieHeaderValue(name, value);
            if (expiry != null)
            {
                cookie.Expires = expiry;
            }

            cookie.Path = path;
            if (domain != null)
            {
                cookie.Domain = domain;
            }

            response.Headers.AddCookies(new[] { cookie });
        }

        public static string GetCookieValue(this HttpRequestMessage request, string name)
        {
            foreach (var cookieHeaderValue in request.Headers.GetCookies())
            {
                if (cookieHeaderValue.Cookies != null)
                {
                    // Returns the first cookie with that exact (case-sensitive) name and a
                    // non-blank value across all Cookie headers. A blank earlier cookie therefore
                    // does not hide a later filled one.
                    var cookie = cookieHeaderValue.Cookies.FirstOrDefault(c => c.Name == name && !string.IsNullOrWhiteSpace(c.Value));
                    if (cookie != null)
                    {
                        return cookie.Value;
                    }
                }
            }

            return null;
        }
        public static string GetCookieValue(this HttpRequestBase request, string name)
        {
            // Indexed access visits every cookie in the collection, including several with the
            // same name.
            for (int i = 0, len = request.Cookies.Count; i != len; ++i)
            {
                var cookie = request.Cookies.Get(i);
                if (cookie.Name == name && !string.IsNullOrWhiteSpace(cookie.Value))
                {
                    // Decoding goes through HttpContext.Current, so this requires a live
                    // System.Web request.
                    return HttpContext.Current.Server.UrlDecode(cookie.Value);
                }
            }

            return null;
        }

        /// <summary>
        /// Uses the same filter as GetCookieValue but collects every match in header order, and
        /// returns an empty list when none match.
        /// </summary>
        public static System.Collections.Generic.List<string> GetCookieValues(this HttpRequestMessage request, string name)
        {
            var values = new System.Collections.Generic.List<string>();
            foreach (var cookieHeaderValue in request.Headers.GetCookies())
            {
                if (cookieHeaderValue.Cookies != null)
                {
                    foreach (var cookie in cookieHeaderValue.Cookies.Where(c => c.Name == name && !string.IsNullOrWhiteSpace(c.Value)))
                    {
                        values.Add(cookie.Value);
                    }
                }
            }

            return values;
        }
        public static System.Collections.Generic.List<string> GetCookieValues(this HttpRequestBase request, string name)
        {
            var values = new System.Collections.Generic.List<string>();
            for (int i = 0, len = request.Cookies.Count; i != len; ++i)
            {
                var cookie = request.Cookies.Get(i);
                if (cookie.Name == name && !string.IsNullOrWhiteSpace(cookie.Value))
                {
                    values.Add(HttpContext.Current.Server.UrlDecode(cookie.Value));
                }
            }

            return values;
        }


        public static void SetCookie(this HttpResponseBase response, string name, string value, string path, string domain = null, DateTime? expiry = null)
        {
            // The value is URL-encoded here; the HttpRequestBase cookie readers decode it again.
            var cookie = new HttpCookie(name, HttpUtility.UrlEncode(value));
            if (expiry != null)
            {
                // Without an expiry, no Expires is set and the cookie lasts only for the browser
                // session.
                cookie.Expires = expiry.Value;
            }

            cookie.Path = path;
            if (domain != null)
            {
                cookie.Domain = domain;
            }

            response.Cookies.Add(cookie);
        }


        /// <summary>
        /// Parses with the invariant culture and converts the parsed value to UTC. A missing, blank
        /// or unparseable header gives null.
        /// </summary>
        public static DateTime? GetIFModifiedSinceHeaderValue(this HttpRequestBase req)
        {
            var value = req.Headers.Get(HEADER_IF_MODIFIED_SINCE);
            DateTime? result = null;
            if (!string.IsNullOrWhiteSpace(value) && DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
            {
                result = date.ToUniversalTime();
            }

            return result;
        }

        public static string GetVersionQueryParameter(this HttpRequestBase req)
        {
            // Params spans query string, form, cookies and server variables, so a "version" from
            // any of these is returned.
            return req.Params.Get(VERSION_PARAMETER);
        }

        public static IRequestContext Wrap(this HttpRequestMessage req, HttpResponseMessage response = null)
        {
            return new WebApiRequestContextAdapter(req, response);
        }

        public static IRequestContext Wrap(this HttpContextBase ctx)
        {
            return new WebRequestContextAdapter(ctx);
        }

        #region Principal

        /// <summary>
        /// Order matters: the thread principal is set first. Inside a System.Web request, the
        /// previous user is saved under IISPrincipalKey in both the request properties and
        /// HttpContext.Items before being replaced. The new principal is stored last under the key
        /// GetUserPrincipal reads.
        /// </summary>
        public static void SetUserPrincipal(this HttpRequestMessage httpRequestMessage, Principal user)
        {
            System.Threading.Thread.CurrentPrincipal = user;
            HttpContext currentContext = HttpContext.Current;
            if (currentContext != null)
            {
                // Store the old one just in case
                httpRequestMessage.Properties[IISPrincipalKey] = currentContext.User;
                currentContext.Items[IISPrincipalKey] = currentContext.User;
                currentContext.User = user;
            }

            httpRequestMessage.Properties[PrincipalKey] = user;
        }

        public static Principal GetUserPrincipal(this HttpRequestMessage httpRequestMessage)
        {
            object principal;
            if (httpRequestMessage.Properties.TryGetValue(PrincipalKey, out principal))
            {
                // If the stored object is not a Principal, the as-cast yields null.
                return principal as Principal;
            }

            return null;
        }


        /// <summary>
        /// Calls this method only when you know for sure you already have a principal.
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public static Principal GetUserPrincipal(this HttpRequestBase request)
        {
            // Returns null if the context user is not a Principal.
            return request.RequestContext.HttpContext.User as Principal;
        }

        public const string IISPrincipalKey = "Brisalia_IIS_UserPrincipal";

        public static System.Security.Principal.IPrincipal GetIISPrincipal()
        {
            // This is only filled after SetUserPrincipal ran inside an HttpContext; otherwise it
            // gives null. HttpContext.Current must be non-null.
            return HttpContext.Current.Items[IISPrincipalKey] as System.Security.Principal.IPrincipal;
        }

        public static async System.Threading.Tasks.Task<Principal> GetUserPrincipalAsync(this HttpRequestBase request, IAsyncPrincipalFactory principalFactory, IAuthenticationTokenExtractor tokenExtractor)
        {
            // Wraps the request, extracts the token from that same context and hands both to the
            // factory. The resulting principal is returned, not stored.
            var requestContext = RequestHelper.Wrap(request.RequestContext.HttpContext);
            return await principalFactory.CreatePrincipalAsync(requestContext, tokenExtractor.ExtractAuthenticationToken(requestContext));
        }

        #endregion Principal
    }
}
