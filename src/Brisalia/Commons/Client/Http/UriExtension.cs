/*
 * Builds request URIs from a base Uri. MakeRelative joins a sub-path onto the base path, while
 * MakeQuery keeps the whole base string. Both finish through AppendQuery, which adds escaped
 * key=value pairs after any query the base already carries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Brisalia.Commons.Client.Http {
    public static class UriExtension {
        public static Uri MakeRelative(this Uri url, string path, IEnumerable<KeyValuePair<string, string>> query = null) {
            var sb = new StringBuilder();
            sb.Append(url.GetComponents(UriComponents.Scheme | UriComponents.Host | UriComponents.Port | UriComponents.Path, UriFormat.UriEscaped));

            // Exactly one slash separates the two paths: one is added if the base path lacks it
            // and a leading one is stripped from the sub-path, so base /v1 with "/items" gives
            // /v1/items.
            if (!url.AbsolutePath.EndsWith("/")) {
                sb.Append('/');
            }

            if (path.StartsWith("/")) {
                path = path.Substring(1);
            }

            sb.Append(path);

            // The base query must be re-added here because GetComponents above leaves it out;
            // AppendQuery then continues it, so base ?x=1 plus pair a=b gives ?x=1&a=b.
            if (!string.IsNullOrWhiteSpace(url.Query))
                sb.Append(url.Query);

            AppendQuery(sb, url, query);

            return new Uri(sb.ToString());
        }

        public static Uri MakeRelative(this Uri url, Guid id, IEnumerable<KeyValuePair<string, string>> query = null) {
            return MakeRelative(url, id.ToString(), query);
        }

        public static Uri MakeQuery(this Uri url, IEnumerable<KeyValuePair<string, string>> query) {
            var baseUrl = url.ToString();

            var sb = new StringBuilder();

            sb.Append(baseUrl);

            if (string.IsNullOrEmpty(url.AbsolutePath) && !baseUrl.EndsWith("/"))
                sb.Append('/');

            AppendQuery(sb, url, query);

            return new Uri(sb.ToString());
        }

        private static void AppendQuery(StringBuilder buffer, Uri baseUrl, IEnumerable<KeyValuePair<string, string>> query) {
            if (query != null && query.Any()) {
                // Picks the joiner: '&' when the base already has a query, '?' when it has none.
                if (!string.IsNullOrWhiteSpace(baseUrl.Query) && !baseUrl.Query.EndsWith("&"))
                    buffer.Append('&');
                else if (!baseUrl.Query.EndsWith("?") && !baseUrl.Query.EndsWith("&"))
                    buffer.Append('?');

                bool afterFirst = false;

                foreach (var kv in query) {
                    // Pairs with an empty key are dropped, and a null value is written as empty,
                    // giving "key=".
                    if (!kv.Key.Any())
                        continue;

                    if (!afterFirst)
                        afterFirst = true;
                    else
                        buffer.Append('&');

                    buffer.Append(Uri.EscapeDataString(kv.Key));
                    buffer.Append('=');
                    buffer.Append(Uri.EscapeDataString(kv.Value ?? string.Empty));
                }
            }
        }
    }
}
