/*
 * Exposes a System.Web HttpContextBase as IRequestContext. Reads and cookie writes go through the
 * RequestHelper extensions, so values are URL-encoded on write and decoded on read. Request-scope
 * objects are kept in HttpContext.Items for the life of one request.
 */
using System;
using System.Web;
using Brisalia.Commons.Security;

namespace Brisalia.Commons.Web.Universal
{
    public class WebRequestContextAdapter : IRequestContext
    {
        private readonly HttpContextBase _ctx;
        public WebRequestContextAdapter(HttpContextBase ctx)
        {
            _ctx = ctx;
        }

        public Uri Url => _ctx.Request.Url;

        public string CookieDomain => RequestHelper.GetCookieHost(Url);
        public string ClientIp => _ctx.Request.GetClientIp();

        public string Method => _ctx.Request.HttpMethod;
        public string GetCookie(string name)
        {
            return _ctx.Request.GetCookieValue(name);
        }

        public string GetRequestHeader(string name)
        {
            return _ctx.Request.GetHeaderValue(name);
        }

        public void SetCookie(string name, string value, string path, string domain = null, DateTime? expiry = null)
        {
            _ctx.Response.SetCookie(name, value, path, domain, expiry);
        }

        public T GetRequestScopeObject<T>(string key)
        {
            // A missing key returns null, which throws when cast to a non-nullable value type; a
            // wrong type throws InvalidCastException.
            return (T)_ctx.Items[key];
        }

        public bool TryGetRequestScopeObject<T>(string key, out T obj)
        {
            // The key is checked before casting, and a failed cast is reported as false with a
            // default value.
            if (_ctx.Items.Contains(key))
            {
                try
                {
                    obj = (T)_ctx.Items[key];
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
            _ctx.Items[key] = obj;
        }

        public string GetQueryParam(string name)
        {
            // The NameValueCollection indexer joins repeated values with commas, whereas the Web
            // API adapter returns only the first.
            return _ctx.Request.QueryString[name];
        }
    }
}
