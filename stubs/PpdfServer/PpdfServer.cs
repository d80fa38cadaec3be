// Stands in for the ppdf API server and the EIP server (api/2.0) that the ppdf client (Brisalia.ppdf.Client.Client) calls:
// an in-memory HttpListener on 127.0.0.1 with login by challenge and response, session checks and JSON answers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Brisalia.Stubs.PpdfServer
{
    public partial class PpdfServer : IDisposable
    {
        private const string KEY_API_SESSION_TOKEN = "X-VITR-SESSION-TOKEN";
        private const string KEY_API_ACCOUNT_TOKEN = "X-VITR-ACCOUNT-TOKEN";

        private readonly HttpListener _listener = new HttpListener();
        private readonly object _lock = new object();
        private readonly Dictionary<string, StubUser> _users = new Dictionary<string, StubUser>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<Guid, AccountData> _accounts = new Dictionary<Guid, AccountData>();
        private readonly Dictionary<Guid, Guid> _challenges = new Dictionary<Guid, Guid>();
        private readonly Dictionary<Guid, StubUser> _sessions = new Dictionary<Guid, StubUser>();
        private readonly List<JObject> _reprocessRequests = new List<JObject>();
        private int _internalIds;

        public PpdfServer(int port, IEnumerable<string> users)
        {
            BaseUri = new Uri("http://127.0.0.1:" + port + "/");
            Log = Console.Out;
            foreach (var spec in users)
            {
                var parts = spec.Split(new[] { ':' }, 3);
                if (parts.Length < 2)
                    throw new ArgumentException("user must be given as name:password[:accountId], got '" + spec + "'");
                var user = new StubUser { Id = Guid.NewGuid(), Name = parts[0], Password = parts[1] };
                var accountId = parts.Length == 3 ? Guid.Parse(parts[2]) : Guid.NewGuid();
                if (!_accounts.ContainsKey(accountId))
                    _accounts[accountId] = NewAccount(new JObject { ["Id"] = accountId, ["Name"] = user.Name + " account", ["IsActive"] = true });
                user.AccountIds.Add(accountId);
                _users[user.Name] = user;
            }
            _listener.Prefixes.Add(BaseUri.ToString());
        }

        public Uri BaseUri { get; }

        /// <summary>Where each handled request is printed; null for silence.</summary>
        public TextWriter Log { get; set; }

        /// <summary>Every doc/reprocess body received, in order.</summary>
        public IList<JObject> ReprocessRequests
        {
            get { lock (_lock) return _reprocessRequests.ToList(); }
        }

        public Guid AccountOf(string userName)
        {
            return _users[userName].AccountIds.First();
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(ListenLoop);
        }

        public void Dispose()
        {
            if (_listener.IsListening)
                _listener.Stop();
            _listener.Close();
        }

        private async Task ListenLoop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                var _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = new StubRequest(context.Request);
            StubResponse response;
            try
            {
                lock (_lock)
                {
                    response = Route(request);
                }
            }
            catch (StubException e)
            {
                response = Error(e.Status, e.Message);
            }
            catch (Exception e) when (e is JsonException || e is FormatException)
            {
                response = Error(HttpStatusCode.BadRequest, e.Message);
            }
            catch (Exception e)
            {
                response = Error(HttpStatusCode.InternalServerError, e.ToString());
            }
            Log?.WriteLine("{0:HH:mm:ss} {1} {2} -> {3} {4}", DateTime.Now, request.Method, request.RawUrl, (int)response.Status,
                response.Note ?? "");
            try
            {
                context.Response.StatusCode = (int)response.Status;
                if (response.Location != null)
                    context.Response.AddHeader("Location", response.Location);
                if (response.Body != null)
                {
                    context.Response.ContentType = response.ContentType;
                    context.Response.ContentLength64 = response.Body.Length;
                    context.Response.OutputStream.Write(response.Body, 0, response.Body.Length);
                }
                else
                {
                    context.Response.ContentLength64 = 0;
                }
                context.Response.OutputStream.Close();
            }
            catch (Exception e)
            {
                Log?.WriteLine("could not answer: " + e.Message);
            }
        }

        private StubResponse Route(StubRequest request)
        {
            var path = request.Segments;
            if (path.Length < 2 || path[0] != "api" || path[1] != "2.0")
                throw new StubException(HttpStatusCode.NotFound, "No such resource: " + request.Path);
            var resource = path.Skip(2).ToArray();
            var first = resource.Length > 0 ? resource[0] : "";

            if (first == "login" && request.Method == "POST" && Is(resource, 1, "challenge"))
                return LoginChallenge(request);
            if (first == "login" && request.Method == "POST" && Is(resource, 1, "response"))
                return LoginResponse(request);
            if (first == "unlock" && request.Method == "POST" && Is(resource, 1, "OnFormSubmit"))
                return UnlockOnFormSubmit(request);

            var account = Authorize(request);
            var handler = FindPpdfHandler(request, resource) ?? FindEipHandler(request, resource);
            if (handler == null)
                throw new StubException(HttpStatusCode.NotFound, "No such resource: " + request.Method + " " + request.Path);
            return handler(account);
        }

        private static bool Is(string[] resource, int index, string name)
        {
            return resource.Length == index + 1 && string.Equals(resource[index], name, StringComparison.OrdinalIgnoreCase);
        }

        // login/challenge: remembers the client nonce under a fresh server nonce.
        private StubResponse LoginChallenge(StubRequest request)
        {
            var body = request.Json();
            var clientNonce = (Guid?)body["ClientNonce"] ?? throw new StubException(HttpStatusCode.BadRequest, "ClientNonce is required");
            var serverNonce = Guid.NewGuid();
            _challenges[clientNonce] = serverNonce;
            return Json(HttpStatusCode.Created, new JObject { ["ServerNonce"] = serverNonce });
        }

        // login/response: ClientHash must be HMAC-SHA1(password, clientNonce + serverNonce + password) in upper-case hex.
        private StubResponse LoginResponse(StubRequest request)
        {
            var body = request.Json();
            var clientNonce = (Guid?)body["ClientNonce"] ?? throw new StubException(HttpStatusCode.BadRequest, "ClientNonce is required");
            var userName = (string)body["UserName"];
            var clientHash = (string)body["ClientHash"];
            if (!_challenges.TryGetValue(clientNonce, out var serverNonce))
                throw new StubException(HttpStatusCode.Unauthorized, "No login challenge for this client nonce");
            _challenges.Remove(clientNonce);
            StubUser user;
            if (userName == null || !_users.TryGetValue(userName, out user) ||
                clientHash != Hash(user.Password, clientNonce.ToString() + serverNonce.ToString() + user.Password))
                throw new StubException(HttpStatusCode.Unauthorized, "Invalid username or password");

            var token = Guid.NewGuid();
            _sessions[token] = user;
            var accounts = new JArray(user.AccountIds.Where(_accounts.ContainsKey).Select(id => new JObject
            {
                ["Id"] = id,
                ["Name"] = _accounts[id].Account["Name"]
            }));
            return Json(HttpStatusCode.OK, new JObject
            {
                ["ServerHash"] = Hash(user.Password, serverNonce.ToString() + clientNonce.ToString() + user.Password),
                ["ApiSession"] = new JObject { ["Token"] = token, ["Expiry"] = DateTime.UtcNow.AddHours(8) },
                ["Accounts"] = accounts,
                ["User"] = new JObject { ["Id"] = user.Id, ["FirstName"] = user.Name, ["IsApiUser"] = true },
                ["Enforce2FA"] = false
            }, "session for " + user.Name);
        }

        private static string Hash(string key, string value)
        {
            using (var hmac = new HMACSHA1(Encoding.UTF8.GetBytes(key)))
            {
                return string.Concat(hmac.ComputeHash(Encoding.UTF8.GetBytes(value)).Select(b => b.ToString("X2")));
            }
        }

        // Every call but the login and the reader's form submit carries a live session and one of its accounts.
        private AccountData Authorize(StubRequest request)
        {
            Guid session, accountId;
            if (!Guid.TryParse(request.Header(KEY_API_SESSION_TOKEN), out session) ||
                !Guid.TryParse(request.Header(KEY_API_ACCOUNT_TOKEN), out accountId))
                throw new StubException(HttpStatusCode.Unauthorized, "Session and account tokens are required");
            if (!_sessions.TryGetValue(session, out var user))
                throw new StubException(HttpStatusCode.Unauthorized, "Unknown session");
            if (!user.AccountIds.Contains(accountId) || !_accounts.TryGetValue(accountId, out var account))
                throw new StubException(HttpStatusCode.Unauthorized, "The session has no access to account " + accountId);
            request.User = user;
            return account;
        }

        private AccountData NewAccount(JObject account)
        {
            account["InternalId"] = ++_internalIds;
            var data = new AccountData { Account = account };
            var root = new JObject { ["Id"] = Guid.NewGuid(), ["Name"] = "Main Folder", ["ParentFolderId"] = null };
            data.Folders[(Guid)root["Id"]] = root;
            var form = new JObject { ["Id"] = Guid.NewGuid(), ["InternalId"] = ++_internalIds, ["Name"] = "Login", ["IsPrivate"] = false };
            data.Forms[(Guid)form["Id"]] = form;
            data.PortalSettings = new JObject { ["AccountName"] = account["Name"], ["IsEnabled"] = false };
            return data;
        }

        private static StubResponse Json(HttpStatusCode status, JToken body, string note = null)
        {
            return new StubResponse
            {
                Status = status,
                ContentType = "application/json; charset=utf-8",
                Body = Encoding.UTF8.GetBytes(body.ToString(Formatting.None)),
                Note = note
            };
        }

        private static StubResponse Empty(HttpStatusCode status, string note = null)
        {
            return new StubResponse { Status = status, Note = note };
        }

        private static StubResponse Error(HttpStatusCode status, string message)
        {
            var response = Json(status, new JObject { ["Code"] = status.ToString(), ["Message"] = message });
            response.Note = message;
            return response;
        }

        private static JObject Paged(IEnumerable<JToken> items)
        {
            var list = items.ToList();
            return new JObject { ["Results"] = new JArray(list), ["TotalRecords"] = list.Count };
        }
    }

    public class StubUser
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Password { get; set; }
        public List<Guid> AccountIds { get; } = new List<Guid>();
    }

    public class AccountData
    {
        public JObject Account { get; set; }
        public Dictionary<Guid, JObject> Folders { get; } = new Dictionary<Guid, JObject>();
        public Dictionary<Guid, JObject> Documents { get; } = new Dictionary<Guid, JObject>();
        public Dictionary<Guid, JObject> Versions { get; } = new Dictionary<Guid, JObject>();
        public Dictionary<Guid, byte[]> RawFiles { get; } = new Dictionary<Guid, byte[]>();
        public Dictionary<Guid, byte[]> Files { get; } = new Dictionary<Guid, byte[]>();
        public Dictionary<Guid, JObject> Policies { get; } = new Dictionary<Guid, JObject>();
        public Dictionary<Guid, JObject> Forms { get; } = new Dictionary<Guid, JObject>();
        public Dictionary<Guid, JObject> Watermarks { get; } = new Dictionary<Guid, JObject>();
        public Dictionary<Guid, JObject> StaffUsers { get; } = new Dictionary<Guid, JObject>();
        public JObject PortalSettings { get; set; }
        public Dictionary<string, JObject> Readers { get; } = new Dictionary<string, JObject>();
        public Dictionary<Guid, JObject> AccessPolicies { get; } = new Dictionary<Guid, JObject>();
        public JObject AccountSettings { get; set; } = new JObject();
        public HashSet<string> Permissions { get; } = new HashSet<string>();
        public Dictionary<string, JObject> Groups { get; } = new Dictionary<string, JObject>();
        public Dictionary<string, int> Usage { get; } = new Dictionary<string, int>();
    }

    public class StubException : Exception
    {
        public StubException(HttpStatusCode status, string message) : base(message)
        {
            Status = status;
        }

        public HttpStatusCode Status { get; }
    }

    public class StubResponse
    {
        public HttpStatusCode Status { get; set; }
        public string ContentType { get; set; }
        public byte[] Body { get; set; }
        public string Location { get; set; }
        public string Note { get; set; }
    }
}
