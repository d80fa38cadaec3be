/*
 * Exposes a Web API request and response pair as IRequestContext. Reads delegate to the
 * RequestHelper extensions, request-scope objects live in HttpRequestMessage.Properties, and
 * cookies are written to the response given at construction. SetCookie needs that response to be
 * present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Brisalia.Commons.Security;

namespace Brisalia.Commons.Web.Universal
{
    public class WebApiRequestContextAdapter : IRequestContext
    {
        private readonly HttpRequestMessage _req;
        private readonly HttpResponseMessage _res;
        public WebApiRequestContextAdapter(HttpRequestMessage req, HttpResponseMessage res)
        {
            _req = req;
            _res = res;
        }

        public Uri Url => _req.RequestUri;

        public string CookieDomain => RequestHelper.GetCookieHost(Url);

        public string Method => _req.Method.Method;

        public string ClientIp => _req.GetClientIp();

        public string GetRequestHeader(string name)
        {
            return _req.GetHeaderValue(name);
        }

        public string GetCookie(string name)
        {
            return _req.GetCookieValue(name);
        }

        public void SetCookie(string name, string value, string path, string domain = null, DateTime? expiry = null)
        {
            _res.SetCookie(name, value, path, domain, expiry);
        }

        public T GetRequestScopeObject<T>(string key)
        {
            // A missing key throws KeyNotFoundException and a wrong type throws
            // InvalidCastException.
            return (T)_req.Properties[key];
        }

        public bool TryGetRequestScopeObject<T>(string key, out T obj)
        {
            object value = null;
            if (_req.Properties.TryGetValue(key, out value))
            {
                // A failed cast is swallowed and reported as false with a default value.
                try
                {
                    obj = (T)value;
                    return true;
                }
                catch (Exception)
                {
                }
            }
            obj = default(T);
            return false;

        }

        public void StoreRequestScopeObject<T>(string key, T obj)
        {
            _req.Properties[key] = obj;
        }

        public string GetQueryParam(string name)
        {
            // Names match case-insensitively; a repeated parameter gives its first value and an
            // absent one gives null.
            return GetQueryParams(name).FirstOrDefault();
        }

        private IEnumerable<string> GetQueryParams(string name)
        {
            return _req.GetQueryNameValuePairs()
                .Where(p => string.Equals(p.Key, name, StringComparison.InvariantCultureIgnoreCase))
                .Select(p => p.Value);
        }
    }
}
