/*
 * Keeps string properties for the current request in HttpContext.Items under one key. The
 * dictionary is created on the first AddProperty call. Properties is null outside a request or
 * before anything was added.
 */
using System.Collections.Generic;
using System.Web;

namespace Brisalia.Commons.Web
{
    public static class RequestLoggingContext
    {
        public const string PROPERTIES_KEY = "RequestLoggingContext";

        public static Dictionary<string, string> Properties
        {
            get {
                var httpContext = HttpContext.Current;
                if (httpContext == null)
                {
                    return null;
                }

                // The value under this key is cast directly, so anything other than this
                // dictionary type stored there throws InvalidCastException.
                return (Dictionary<string, string>)httpContext.Items[PROPERTIES_KEY];
            }
        }

        public static void AddProperty(string key, string value)
        {
            var props = Properties;
            if (props == null)
            {
                if (HttpContext.Current == null)
                {
                    return; // outside a request there is no context to keep it in
                }
                props = new Dictionary<string, string>();
                HttpContext.Current.Items[PROPERTIES_KEY] = props;
            }

            // A repeated key overwrites the earlier value.
            props[key] = value;
        }
    }
}
