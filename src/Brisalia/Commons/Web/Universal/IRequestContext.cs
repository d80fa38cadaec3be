/*
 * Abstracts an incoming web request: its URL, method, client IP and cookie domain, reading
 * cookies, headers and query parameters, setting cookies, and storing typed objects scoped to the
 * request under string keys.
 */
using System;

using Brisalia.Commons.IO;

namespace Brisalia.Commons.Web.Universal
{
    public interface IRequestContext
    {        
        Uri Url { get; }
        string CookieDomain { get; }
        string Method { get; }
        string ClientIp { get; }

        string GetCookie(string name);
        string GetRequestHeader(string name);
        string GetQueryParam(string name);
        void SetCookie(string name, string value, string path, string domain = null, DateTime? expiry = null);
                
        T GetRequestScopeObject<T>(string key);
        bool TryGetRequestScopeObject<T>(string key, out T obj);
        void StoreRequestScopeObject<T>(string key, T obj);
    }
}
