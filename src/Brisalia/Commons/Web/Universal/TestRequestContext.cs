/*
 * Implements IRequestContext in memory for tests: plain dictionaries stand in for cookies,
 * headers, query parameters and request scope, and lookups give null or default when a key is
 * missing. SetCookie records only name and value in ResponseCookies and ignores path, domain and
 * expiry. CookieDomain is always empty and Url defaults to the localhost root.
 */
using System;
using System.Collections.Generic;

namespace Brisalia.Commons.Web.Universal
{
    public class TestRequestContext : IRequestContext
    {
        public string CookieDomain => string.Empty;
        public string Method { get; set; }
        public string ClientIp { get; set; }
        public Uri Url { get; set; } = new Uri("http://localhost/");
        public IDictionary<string, string> ResponseCookies { get; set; } = new Dictionary<string, string>();
        public IDictionary<string, string> Cookies { get; set; } = new Dictionary<string, string>();
        public IDictionary<string, string> Headers { get; set; } = new Dictionary<string, string>();
        public IDictionary<string, string> QueryParams { get; set; } = new Dictionary<string, string>();
        public IDictionary<string, object> Scope { get; set; } = new Dictionary<string, object>();

        public string GetCookie(string name)
        {
            // The default dictionaries compare keys case-sensitively, unlike the adapters'
            // case-insensitive header and Web API query lookups.
            Cookies.TryGetValue(name, out var value);
            return value;
        }

        public string GetRequestHeader(string name)
        {
            Headers.TryGetValue(name, out var value);
            return value;
        }

        public T GetRequestScopeObject<T>(string key)
        {
            Scope.TryGetValue(key, out var value);
            // A missing key leaves value null, and casting null to a non-nullable value type
            // throws. A wrong type throws InvalidCastException.
            return (T)value;
        }

        public void SetCookie(string name, string value, string path, string domain = null, DateTime? expiry = null)
        {
            ResponseCookies[name] = value;
        }

        public void StoreRequestScopeObject<T>(string key, T obj)
        {
            Scope[key] = obj;
        }

        public bool TryGetRequestScopeObject<T>(string key, out T obj)
        {
            if (Scope.TryGetValue(key, out var value))
            {
                // A type mismatch throws here instead of returning false as the adapters do.
                obj = (T)value;
                return true;
            }
            obj = default(T);
            return false;
        }

        public string GetQueryParam(string name)
        {
            QueryParams.TryGetValue(name, out var value);
            return value;
        }
    }
}
