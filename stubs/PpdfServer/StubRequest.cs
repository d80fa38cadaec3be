// Part of the stand-in for the ppdf and EIP servers: one received HTTP request (path, query, JSON or multipart body).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Brisalia.Stubs.PpdfServer
{
    public class StubRequest
    {
        private static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");
        private readonly HttpListenerRequest _request;

        public StubRequest(HttpListenerRequest request)
        {
            _request = request;
            Method = request.HttpMethod.ToUpperInvariant();
            RawUrl = request.RawUrl;
            var rawPath = request.Url.AbsolutePath;
            Path = Uri.UnescapeDataString(rawPath);
            Segments = rawPath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => Uri.UnescapeDataString(s)).ToArray();
            for (var i = 0; i < Segments.Length && i < 3; i++)
                Segments[i] = Segments[i].ToLowerInvariant();
            foreach (var pair in request.Url.Query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split(new[] { '=' }, 2);
                Query[Unescape(parts[0])] = parts.Length > 1 ? Unescape(parts[1]) : "";
            }
            using (var buffer = new MemoryStream())
            {
                request.InputStream.CopyTo(buffer);
                Body = buffer.ToArray();
            }
        }

        public string Method { get; }
        public string RawUrl { get; }
        public string Path { get; }

        /// <summary>Path segments; the first three ("api", "2.0", resource) lower-cased.</summary>
        public string[] Segments { get; }

        public Dictionary<string, string> Query { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] Body { get; }
        public StubUser User { get; set; }

        /// <summary>A query argument, or null.</summary>
        public string Arg(string name)
        {
            return Query.TryGetValue(name, out var value) ? value : null;
        }

        public string Header(string name)
        {
            return _request.Headers[name];
        }

        public JToken JsonToken()
        {
            if (Body.Length == 0)
                throw new StubException(HttpStatusCode.BadRequest, "A JSON body is required");
            return JToken.Parse(Encoding.UTF8.GetString(Body));
        }

        public JObject Json()
        {
            return JsonToken() as JObject ?? throw new StubException(HttpStatusCode.BadRequest, "A JSON object is required");
        }

        /// <summary>Parts of a multipart/form-data body by name: (file name or null, bytes).</summary>
        public Dictionary<string, Tuple<string, byte[]>> Multipart()
        {
            var contentType = _request.ContentType ?? "";
            var marker = "boundary=";
            var at = contentType.IndexOf(marker, StringComparison.OrdinalIgnoreCase);
            if (!contentType.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase) || at < 0)
                throw new StubException(HttpStatusCode.UnsupportedMediaType, "A multipart/form-data body is required");
            var boundary = "--" + contentType.Substring(at + marker.Length).Trim('"', ' ');
            var text = Latin1.GetString(Body);
            var parts = new Dictionary<string, Tuple<string, byte[]>>(StringComparer.OrdinalIgnoreCase);
            foreach (var chunk in text.Split(new[] { boundary }, StringSplitOptions.None).Skip(1))
            {
                if (chunk.StartsWith("--"))
                    break;
                var headerEnd = chunk.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (headerEnd < 0)
                    continue;
                var headers = chunk.Substring(0, headerEnd);
                var content = chunk.Substring(headerEnd + 4);
                if (content.EndsWith("\r\n"))
                    content = content.Substring(0, content.Length - 2);
                var name = HeaderParameter(headers, "name");
                if (name != null)
                    parts[name] = Tuple.Create(HeaderParameter(headers, "filename"), Latin1.GetBytes(content));
            }
            return parts;
        }

        private static string HeaderParameter(string headers, string parameter)
        {
            foreach (var piece in headers.Split(';', '\r', '\n').Select(p => p.Trim()))
            {
                if (piece.StartsWith(parameter + "=", StringComparison.OrdinalIgnoreCase))
                    return piece.Substring(parameter.Length + 1).Trim('"');
            }
            return null;
        }

        private static string Unescape(string value)
        {
            return Uri.UnescapeDataString(value.Replace('+', ' '));
        }
    }
}
