// Stands in for the WebViewer service that the WebViewer client (RestWebViewerClient, WvUnlockClient) calls: an in-memory
// HttpListener server on 127.0.0.1 that keeps the settings of uploaded documents, answers from what it holds, and
// decrypts (RSA PKCS#1 v1.5, then RC4) and checks the credentials of a document unlock.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Brisalia.Stubs.WebViewerServer
{
    public class WebViewerServer : IDisposable
    {
        public const string ApiKeyHeader = "X-VITR-API-KEY";

        readonly HttpListener _listener = new HttpListener();
        readonly string _apiKey;
        readonly object _sync = new object();
        readonly Dictionary<string, StoredDocument> _documents = new Dictionary<string, StoredDocument>(StringComparer.OrdinalIgnoreCase);
        readonly HashSet<string> _loginTokens = new HashSet<string>();
        readonly Queue<JObject> _events = new Queue<JObject>();
        readonly RSACryptoServiceProvider _rsa = new RSACryptoServiceProvider(2048);
        readonly RandomNumberGenerator _random = RandomNumberGenerator.Create();

        public WebViewerServer(int port, string apiKey)
        {
            _apiKey = apiKey;
            BaseUri = new Uri("http://127.0.0.1:" + port + "/");
            _listener.Prefixes.Add(BaseUri.ToString());
        }

        public Uri BaseUri { get; }

        public void Start()
        {
            _listener.Start();
            new Thread(Listen) { IsBackground = true, Name = "WebViewerServer" }.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException || ex is InvalidOperationException)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        void Handle(HttpListenerContext context)
        {
            Answer answer;
            try
            {
                answer = Route(context.Request);
            }
            catch (JsonException ex)
            {
                answer = Error(400, "The body is not valid JSON: " + ex.Message);
            }
            catch (Exception ex)
            {
                answer = new Answer(500, new JObject
                {
                    ["Message"] = "An error has occurred.",
                    ["ExceptionType"] = ex.GetType().FullName,
                    ["StackTrace"] = ex.StackTrace
                });
            }

            try
            {
                Write(context.Response, answer);
            }
            catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException || ex is IOException)
            {
                // the caller went away, or the listener already answered (e.g. 411 for a body without a length)
            }
        }

        Answer Route(HttpListenerRequest request)
        {
            // split the path as sent, so that an escaped '/' stays inside its segment
            var rawUrl = request.RawUrl.Split(new[] { '?' }, 2);
            var segments = rawUrl[0].Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
            var method = request.HttpMethod.ToUpperInvariant();

            if (segments.Length >= 3 && Is(segments[0], "api") && Is(segments[1], "1.0") && Is(segments[2], "login"))
            {
                if (method == "PUT" && segments.Length == 3)
                    return LoginData();
                if (method == "POST" && segments.Length == 4)
                    return Login(segments[3], ReadJson(request), request.RemoteEndPoint);
                return NoRoute(request);
            }

            if (request.Headers[ApiKeyHeader] != _apiKey)
                return Error(401, "The API key is missing or unknown.");

            var query = ParseQuery(rawUrl.Length > 1 ? rawUrl[1] : "");
            var controller = segments[0];
            if (Is(controller, "Account") && method == "DELETE" && segments.Length == 2)
                return DeleteAccount(segments[1]);
            if (Is(controller, "Document") && method == "POST" && segments.Length == 2 && Is(segments[1], "ChangePassword"))
                return ChangePassword(ReadJson(request));
            if (Is(controller, "Document") && method == "DELETE" && segments.Length == 1)
                return DeleteDocument(Get(query, "externalAccountKey"), Get(query, "externalKey"));
            if ((Is(controller, "Document") || Is(controller, "ProtectedDocument")) && (method == "POST" && segments.Length == 1 || method == "PUT" && segments.Length == 2))
                return Upload(segments.Length == 2 ? segments[1] : null, request, Is(controller, "Document") ? "rawfile" : "packagefile");
            if (Is(controller, "AnalyticsEvents") && method == "GET" && segments.Length == 1)
                return AnalyticsEvents(Get(query, "limit"));
            return NoRoute(request);
        }

        Answer Upload(string alias, HttpListenerRequest request, string fileField)
        {
            var parts = ReadMultipart(request);
            if (parts == null)
                return Error(415, "A multipart/form-data body is expected.");
            byte[] settingsBytes, file;
            if (!parts.TryGetValue("settings", out settingsBytes))
                return Error(400, "The settings part is missing.");
            parts.TryGetValue(fileField, out file);
            var settings = JObject.Parse(Encoding.UTF8.GetString(settingsBytes));

            lock (_sync)
            {
                StoredDocument document;
                var created = alias == null;
                if (created)
                {
                    if (file == null)
                        return Error(400, "The " + fileField + " part is missing.");
                    alias = NewAlias();
                    var id = settings.Value<string>("Id");
                    settings["Id"] = string.IsNullOrEmpty(id) || Guid.Parse(id) == Guid.Empty ? Guid.NewGuid() : Guid.Parse(id);
                    settings["CreatedOn"] = DateTime.UtcNow;
                    document = _documents[alias] = new StoredDocument();
                }
                else
                {
                    if (!_documents.TryGetValue(alias, out document))
                        return Error(404, "No document has the alias '" + alias + "'.");
                    settings["Id"] = document.Settings["Id"];
                    settings["CreatedOn"] = document.Settings["CreatedOn"];
                    if (string.IsNullOrEmpty(settings.Value<string>("EncryptionPassword")))
                        settings["EncryptionPassword"] = document.Settings["EncryptionPassword"];
                    settings["LastUpdatedOn"] = DateTime.UtcNow;
                }
                settings["Alias"] = alias;
                document.Settings = settings;
                return new Answer(created ? 201 : 200, Public(document)) { Location = WebLink(alias) };
            }
        }

        Answer ChangePassword(JObject change)
        {
            var accountKey = change.Value<string>("ExternalAccountId");
            var externalKey = change.Value<string>("ExternalDocumentKey");
            lock (_sync)
            {
                var documents = Find(accountKey, externalKey);
                if (documents.Count == 0)
                    return Error(404, "No document has the external key '" + externalKey + "' in account '" + accountKey + "'.");
                if (documents.Any(document => (document.Settings.Value<string>("EncryptionPassword") ?? "") != (change.Value<string>("OldPassword") ?? "")))
                    return Error(403, "The old password does not match.");
                foreach (var document in documents)
                    document.Settings["EncryptionPassword"] = change.Value<string>("NewPassword");
            }
            return new Answer(204, null);
        }

        Answer DeleteDocument(string accountKey, string externalKey)
        {
            lock (_sync)
            {
                var documents = Find(accountKey, externalKey);
                if (documents.Count == 0)
                    return Error(404, "No document has the external key '" + externalKey + "' in account '" + accountKey + "'.");
                foreach (var document in documents)
                    _documents.Remove(document.Settings.Value<string>("Alias"));
            }
            return new Answer(204, null);
        }

        Answer DeleteAccount(string accountKey)
        {
            lock (_sync)
            {
                var aliases = _documents.Where(pair => pair.Value.Settings.Value<string>("ExternalAccountId") == accountKey).Select(pair => pair.Key).ToList();
                var events = _events.Where(e => e.Value<string>("AccountKey") != accountKey).ToList();
                if (aliases.Count == 0 && events.Count == _events.Count)
                    return Error(404, "No account has the key '" + accountKey + "'.");
                foreach (var alias in aliases)
                    _documents.Remove(alias);
                _events.Clear();
                events.ForEach(_events.Enqueue);
            }
            return new Answer(204, null);
        }

        Answer AnalyticsEvents(string limitText)
        {
            int limit = 100;
            if (limitText != null && (!int.TryParse(limitText, out limit) || limit < 0))
                return Error(400, "The limit '" + limitText + "' is not a count.");
            lock (_sync)
            {
                var events = new JArray();
                while (events.Count < limit && _events.Count > 0)
                    events.Add(_events.Dequeue());
                return new Answer(200, new JObject { ["Events"] = events, ["HasMore"] = _events.Count > 0 });
            }
        }

        Answer LoginData()
        {
            var token = Hex(RandomBytes(16));
            lock (_sync)
                _loginTokens.Add(token);
            var key = _rsa.ExportParameters(false);
            return new Answer(200, new JObject { ["Token"] = token, ["Modulus"] = Hex(key.Modulus), ["Exponent"] = Hex(key.Exponent) });
        }

        Answer Login(string alias, JObject login, IPEndPoint client)
        {
            lock (_sync)
            {
                var token = login.Value<string>("Token");
                if (token == null || !_loginTokens.Remove(token))
                    return Error(401, "The login token is unknown or already used.");
            }

            byte[] rc4Key, credentialsBytes;
            try
            {
                rc4Key = FromHex(Encoding.UTF8.GetString(_rsa.Decrypt(FromHex(login.Value<string>("Key")), false)));
                credentialsBytes = Rc4(rc4Key, FromHex(login.Value<string>("EncryptedRequest")));
            }
            catch (Exception ex) when (ex is CryptographicException || ex is FormatException || ex is ArgumentException)
            {
                return Error(400, "The login key or request cannot be decrypted.");
            }
            var credentials = JObject.Parse(Encoding.UTF8.GetString(credentialsBytes));
            var username = credentials.Value<string>("Username");
            var password = credentials.Value<string>("Password");

            lock (_sync)
            {
                StoredDocument document;
                if (!_documents.TryGetValue(alias, out document))
                    return Error(404, "No document has the alias '" + alias + "'.");
                var expected = document.Settings.Value<string>("EncryptionPassword");
                if (string.IsNullOrEmpty(username) || !string.IsNullOrEmpty(expected) && password != expected)
                    return Error(401, "The username or password is wrong.");

                _events.Enqueue(new JObject
                {
                    ["DocumentKey"] = document.Settings["ExternalKey"],
                    ["AccountKey"] = document.Settings["ExternalAccountId"],
                    ["ReaderKey"] = username,
                    ["Time"] = DateTime.UtcNow,
                    ["TrackId"] = Guid.NewGuid(),
                    ["ClientIpAddress"] = client.Address.ToString(),
                    ["EventName"] = "DocumentUnlocked",
                    ["Data"] = null,
                    ["ComputerId"] = Guid.Empty
                });
                return new Answer(200, new JObject { ["Message"] = null, ["RedirectTo"] = WebLink(alias).ToString() });
            }
        }

        List<StoredDocument> Find(string accountKey, string externalKey)
        {
            return _documents.Values.Where(document => document.Settings.Value<string>("ExternalAccountId") == accountKey
                && document.Settings.Value<string>("ExternalKey") == externalKey).ToList();
        }

        string NewAlias()
        {
            string alias;
            do
            {
                alias = Hex(RandomBytes(5)).ToLowerInvariant();
            } while (_documents.ContainsKey(alias));
            return alias;
        }

        Uri WebLink(string alias)
        {
            return new Uri(BaseUri, "view/" + Uri.EscapeDataString(alias));
        }

        static JObject Public(StoredDocument document)
        {
            var copy = (JObject)document.Settings.DeepClone();
            copy.Remove("EncryptionPassword");
            return copy;
        }

        byte[] RandomBytes(int count)
        {
            var bytes = new byte[count];
            lock (_random)
                _random.GetBytes(bytes);
            return bytes;
        }

        static bool Is(string segment, string name)
        {
            return string.Equals(segment, name, StringComparison.OrdinalIgnoreCase);
        }

        static string Get(Dictionary<string, string> query, string key)
        {
            string value;
            return query.TryGetValue(key, out value) ? value : null;
        }

        static Dictionary<string, string> ParseQuery(string query)
        {
            var pairs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var pair in query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var equals = pair.IndexOf('=');
                var key = Uri.UnescapeDataString(equals < 0 ? pair : pair.Substring(0, equals));
                pairs[key] = equals < 0 ? "" : Uri.UnescapeDataString(pair.Substring(equals + 1));
            }
            return pairs;
        }

        static JObject ReadJson(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                return JObject.Parse(reader.ReadToEnd());
        }

        static Dictionary<string, byte[]> ReadMultipart(HttpListenerRequest request)
        {
            if (request.ContentType == null)
                return null;
            var content = new StreamContent(request.InputStream);
            content.Headers.ContentType = MediaTypeHeaderValue.Parse(request.ContentType);
            if (!content.IsMimeMultipartContent("form-data"))
                return null;
            var parts = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
            foreach (var part in content.ReadAsMultipartAsync().Result.Contents)
                parts[part.Headers.ContentDisposition.Name.Trim('"')] = part.ReadAsByteArrayAsync().Result;
            return parts;
        }

        static Answer NoRoute(HttpListenerRequest request)
        {
            return Error(404, "No resource answers " + request.HttpMethod + " " + request.Url.AbsolutePath + ".");
        }

        static Answer Error(int status, string message)
        {
            return new Answer(status, new JObject { ["Message"] = message });
        }

        void Write(HttpListenerResponse response, Answer answer)
        {
            response.StatusCode = answer.Status;
            response.AddHeader("x-served-by", BaseUri.Authority);
            if (answer.Location != null)
                response.RedirectLocation = answer.Location.ToString();
            if (answer.Body != null)
            {
                var bytes = Encoding.UTF8.GetBytes(answer.Body.ToString(Formatting.None));
                response.ContentType = "application/json; charset=utf-8";
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            response.Close();
        }

        static string Hex(byte[] bytes)
        {
            return BitConverter.ToString(bytes).Replace("-", "");
        }

        static byte[] FromHex(string hex)
        {
            if (hex == null || hex.Length % 2 != 0)
                throw new FormatException("Not a hex string.");
            var bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
            return bytes;
        }

        static byte[] Rc4(byte[] key, byte[] data)
        {
            var s = Enumerable.Range(0, 256).Select(i => (byte)i).ToArray();
            for (int i = 0, j = 0; i < 256; i++)
            {
                j = (j + key[i % key.Length] + s[i]) & 255;
                var t = s[i]; s[i] = s[j]; s[j] = t;
            }
            var output = new byte[data.Length];
            for (int n = 0, i = 0, j = 0; n < data.Length; n++)
            {
                i = (i + 1) & 255;
                j = (j + s[i]) & 255;
                var t = s[i]; s[i] = s[j]; s[j] = t;
                output[n] = (byte)(data[n] ^ s[(s[i] + s[j]) & 255]);
            }
            return output;
        }

        class StoredDocument
        {
            public JObject Settings;
        }

        class Answer
        {
            public Answer(int status, JObject body)
            {
                Status = status;
                Body = body;
            }

            public int Status { get; }
            public JObject Body { get; }
            public Uri Location { get; set; }
        }
    }
}
