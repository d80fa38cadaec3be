// Part of the stand-in for the ppdf API server: documents, versions, folders, policies, forms, watermarks, accounts,
// staff users, portal settings, tags, Outlook reader permissions and reprocessing, all held in memory per account.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Brisalia.Stubs.PpdfServer
{
    public partial class PpdfServer
    {
        private static readonly Dictionary<string, string> ContentTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".pdf", "std" }, { ".doc", "std" }, { ".docx", "std" }, { ".txt", "std" },
            { ".png", "img" }, { ".jpg", "img" }, { ".jpeg", "img" }, { ".gif", "img" },
            { ".mp4", "vid" }, { ".mov", "vid" }, { ".mp3", "aud" }, { ".wav", "aud" }
        };

        private static readonly Dictionary<string, string> ProcessingSteps = new Dictionary<string, string>
        {
            { "std", "ProtectPdf" }, { "img", "ConvertImageToPdf" }, { "vid", "ConvertToWeb" }, { "aud", "ConvertAudioToWeb" }
        };

        private Func<AccountData, StubResponse> FindPpdfHandler(StubRequest request, string[] resource)
        {
            var method = request.Method;
            switch (resource[0])
            {
                case "doc":
                    if (method == "POST" && resource.Length == 1) return a => Upload(a, request);
                    if (method == "POST" && Is(resource, 1, "reprocess")) return a => Reprocess(a, request);
                    if (method == "DELETE" && Is(resource, 1, "BulkDelete")) return a => DeleteDocuments(a, request.JsonToken().Select(t => (Guid)t).ToList());
                    if (method == "PUT" && resource.Length == 2) return a => Reupload(a, request, ParseId(resource[1]));
                    if (method == "DELETE" && resource.Length == 2) return a => DeleteDocuments(a, new List<Guid> { ParseId(resource[1]) });
                    if (method == "GET" && resource.Length == 1) return a => GetDocuments(a, request);
                    break;
                case "version":
                    if (method == "GET" && Is(resource, 1, "GetMostRecentVersion")) return a => MostRecentVersions(a, request);
                    if (method == "GET" && Is(resource, 1, "GetProgressInfo")) return a => Json(HttpStatusCode.OK, FindVersion(a, ParseId(request.Arg("id")))["ProcessInfo"]);
                    if (method == "POST" && Is(resource, 1, "Unique")) return a => CreateUnique(a, request.Json());
                    if (method == "POST" && Is(resource, 1, "Copy")) return a => Copy(a, request.Json());
                    if (method == "GET" && resource.Length == 3 && resource[1].Equals("ByHex", StringComparison.OrdinalIgnoreCase))
                        return a => Json(HttpStatusCode.OK, VersionOut(a, FindVersion(a, FromHex(resource[2]))));
                    if (method == "GET" && resource.Length == 3 && resource[1].Equals("LatestByDocumentId", StringComparison.OrdinalIgnoreCase))
                        return a => Json(HttpStatusCode.OK, VersionOut(a, LatestVersion(a, FindDocument(a, ParseId(resource[2])))));
                    if (method == "GET" && resource.Length == 3 && resource[2].Equals("File", StringComparison.OrdinalIgnoreCase))
                        return a => Download(a, ParseId(resource[1]));
                    break;
                case "folder":
                    if (method == "POST" && resource.Length == 1) return a => CreateFolder(a, request.Json());
                    if (method == "GET" && resource.Length == 1 && request.Query.ContainsKey("id"))
                        return a => Json(HttpStatusCode.OK, Find(a.Folders, ParseId(request.Arg("id")), "Folder"));
                    if (method == "GET" && resource.Length == 1) return a => Json(HttpStatusCode.OK, Paged(Filter(a.Folders.Values, request)));
                    break;
                case "policy":
                    if (method == "POST" && resource.Length == 1) return a => Create(a.Policies, request.Json(), "Name", "Policy");
                    if (method == "GET" && resource.Length == 1) return a => Json(HttpStatusCode.OK, Paged(Filter(a.Policies.Values, request)));
                    break;
                case "form":
                    if (method == "GET" && resource.Length == 1) return a => Json(HttpStatusCode.OK, Paged(Filter(a.Forms.Values, request)));
                    break;
                case "watermark":
                    if (method == "POST" && resource.Length == 1) return a => Create(a.Watermarks, request.Json(), "Name", "Watermark");
                    if (method == "DELETE" && resource.Length == 2) return a => Delete(a.Watermarks, ParseId(resource[1]), "Watermark");
                    break;
                case "account":
                    if (method == "POST" && resource.Length == 1) return a => CreateAccount(request);
                    if (method == "PUT" && resource.Length == 2) return a => UpdateAccount(ParseId(resource[1]), request.Json());
                    if (method == "DELETE" && resource.Length == 1) return a => DeleteAccount(ParseId(request.Arg("id")));
                    break;
                case "outlookpermission":
                    if (method == "POST" && resource.Length == 1) return a => OutlookPermission(a, request.Json());
                    break;
                case "myprofile":
                    if (method == "GET" && resource.Length == 1)
                        return a => Json(HttpStatusCode.OK, new JObject
                        {
                            ["Id"] = request.User.Id, ["Username"] = request.User.Name, ["IsActive"] = true, ["IsApiUser"] = true,
                            ["Roles"] = new JArray()
                        });
                    break;
                case "portalsettings":
                    if (method == "GET" && resource.Length == 1) return a => Json(HttpStatusCode.OK, a.PortalSettings);
                    if (method == "PUT" && resource.Length == 1)
                        return a =>
                        {
                            a.PortalSettings = request.Json();
                            return Json(HttpStatusCode.OK, a.PortalSettings);
                        };
                    break;
                case "role":
                    if (method == "GET" && resource.Length == 1)
                        return a => Json(HttpStatusCode.OK, new JArray(a.StaffUsers.Values.SelectMany(u => u["Roles"] ?? new JArray())
                            .Select(r => (string)r).Distinct().OrderBy(r => r).Select(r => new JObject { ["Name"] = r })));
                    break;
                case "staffuser":
                    if (method == "POST" && resource.Length == 1) return a => CreateStaffUser(a, request.Json());
                    if (method == "GET" && resource.Length == 2) return a => Json(HttpStatusCode.OK, Find(a.StaffUsers, ParseId(resource[1]), "Staff user"));
                    if (method == "DELETE" && resource.Length == 2) return a => Delete(a.StaffUsers, ParseId(resource[1]), "Staff user");
                    break;
                case "tag":
                    if (method == "GET" && resource.Length == 1)
                        return a => Json(HttpStatusCode.OK, new JArray(a.Documents.Values.SelectMany(d => d["Tags"] as JArray ?? new JArray())
                            .Select(t => (string)t).Distinct().OrderBy(t => t)));
                    break;
            }
            return null;
        }

        private static Guid ParseId(string value)
        {
            if (!Guid.TryParse(value, out var id))
                throw new StubException(HttpStatusCode.BadRequest, "Not an id: '" + value + "'");
            return id;
        }

        private static JObject Find(Dictionary<Guid, JObject> items, Guid id, string what)
        {
            if (!items.TryGetValue(id, out var item))
                throw new StubException(HttpStatusCode.NotFound, what + " " + id + " not found");
            return item;
        }

        private static JObject FindDocument(AccountData account, Guid id) => Find(account.Documents, id, "Document");

        private static JObject FindVersion(AccountData account, Guid id) => Find(account.Versions, id, "Version");

        private StubResponse Create(Dictionary<Guid, JObject> items, JObject item, string requiredName, string resource)
        {
            if (string.IsNullOrWhiteSpace((string)item[requiredName]))
                throw new StubException(HttpStatusCode.BadRequest, requiredName + " is required");
            var id = Guid.NewGuid();
            item["Id"] = id;
            item["CreatedOn"] = DateTime.UtcNow;
            items[id] = item;
            return Created(item, id, resource);
        }

        private StubResponse Created(JToken item, object id, string resource)
        {
            var response = Json(HttpStatusCode.Created, item, "created " + id);
            response.Location = BaseUri + "api/2.0/" + resource + "/" + id;
            return response;
        }

        private static StubResponse Delete(Dictionary<Guid, JObject> items, Guid id, string what)
        {
            if (!items.Remove(id))
                throw new StubException(HttpStatusCode.NotFound, what + " " + id + " not found");
            return Empty(HttpStatusCode.OK, "deleted " + id);
        }

        // A filter is a JSON object of path/value pairs, or an array of such objects, all of which must match.
        private static IEnumerable<JObject> Filter(IEnumerable<JObject> items, StubRequest request)
        {
            if (!request.Query.TryGetValue("filter", out var text) || string.IsNullOrWhiteSpace(text))
                return items.ToList();
            var filter = JToken.Parse(text);
            var conditions = (filter is JArray ? filter.Children<JObject>().ToList() : new List<JObject> { (JObject)filter })
                .SelectMany(o => o.Properties()).ToList();
            return items.Where(item => conditions.All(c => SameValue(Resolve(item, c.Name), c.Value))).ToList();
        }

        private static JToken Resolve(JObject item, string path)
        {
            var token = item.SelectToken(path);
            if (token == null && path.Equals("Folder.Id", StringComparison.OrdinalIgnoreCase))
                token = item["FolderId"];
            return token;
        }

        private static bool SameValue(JToken left, JToken right)
        {
            var leftNull = left == null || left.Type == JTokenType.Null;
            var rightNull = right == null || right.Type == JTokenType.Null;
            if (leftNull || rightNull)
                return leftNull && rightNull;
            return string.Equals(Text(left), Text(right), StringComparison.OrdinalIgnoreCase);
        }

        private static string Text(JToken token)
        {
            var value = token as JValue;
            return value == null ? token.ToString() : Convert.ToString(value.Value, CultureInfo.InvariantCulture);
        }

        private JObject NewVersion(AccountData account, JObject document, string fileName, byte[] raw, string versionName, bool asyncApi)
        {
            var id = Guid.NewGuid();
            var version = new JObject
            {
                ["Id"] = id,
                ["DocumentId"] = document["Id"],
                ["Name"] = versionName ?? DateTime.UtcNow.ToString("yyyyMMddHHmmss"),
                ["InternalId"] = ++_internalIds,
                ["DocCode"] = id.ToString("N").Substring(0, 10).ToUpperInvariant(),
                ["ExternalKey"] = document["ExternalKey"],
                ["CreatedOn"] = DateTime.UtcNow,
                ["Status"] = "Active",
                ["OriginalFileName"] = fileName,
                ["RawFileName"] = fileName,
                ["DownloadUrl"] = BaseUri + "api/2.0/Version/" + id + "/File",
                ["AsyncAPI"] = asyncApi
            };
            account.Versions[id] = version;
            account.RawFiles[id] = raw;
            document["MostRecentActiveVersionId"] = id;
            document["VersionCount"] = account.Versions.Values.Count(v => (Guid)v["DocumentId"] == (Guid)document["Id"]);
            document["LastUpdatedOn"] = DateTime.UtcNow;
            Process(account, version, asyncApi);
            return version;
        }

        // Protecting a version: its step is queued, then done at once (sync API) or by the background worker (async API).
        private void Process(AccountData account, JObject version, bool asyncApi)
        {
            var document = FindDocument(account, (Guid)version["DocumentId"]);
            var step = ProcessingSteps.TryGetValue((string)document["Type"] ?? "", out var s) ? s : "ProtectPdf";
            var info = new JObject { ["TaskId"] = Guid.NewGuid().ToString(), ["Progress"] = 0, ["Message"] = "Queued", ["LastChange"] = DateTime.UtcNow };
            version["ProcessInfo"] = new JObject { [step] = info };
            var id = (Guid)version["Id"];
            account.Files.Remove(id);
            Action protect = () =>
            {
                if (!account.RawFiles.TryGetValue(id, out var raw))
                    return;
                account.Files[id] = raw;
                version["ProtectedFileName"] = version["OriginalFileName"];
                info["Progress"] = 100;
                info["Message"] = "Done";
                info["LastChange"] = DateTime.UtcNow;
            };
            if (!asyncApi)
            {
                protect();
                return;
            }
            Task.Run(async () =>
            {
                await Task.Delay(50);
                lock (_lock)
                {
                    protect();
                }
                Log?.WriteLine("{0:HH:mm:ss} processed version {1} ({2})", DateTime.Now, id, step);
            });
        }

        private static JObject LatestVersion(AccountData account, JObject document)
        {
            var latest = account.Versions.Values.Where(v => (Guid)v["DocumentId"] == (Guid)document["Id"])
                .OrderBy(v => (int)v["InternalId"]).LastOrDefault();
            return latest ?? throw new StubException(HttpStatusCode.NotFound, "Document " + document["Id"] + " has no version");
        }

        private static JObject VersionOut(AccountData account, JObject version)
        {
            var result = (JObject)version.DeepClone();
            var document = (JObject)FindDocument(account, (Guid)version["DocumentId"]).DeepClone();
            if (document["PolicyId"] != null && document["PolicyId"].Type != JTokenType.Null &&
                account.Policies.TryGetValue((Guid)document["PolicyId"], out var policy))
                document["Policy"] = policy.DeepClone();
            result["Document"] = document;
            return result;
        }

        private static Guid FromHex(string hex)
        {
            if (hex.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                hex = hex.Substring(2);
            if (hex.Length != 32)
                throw new StubException(HttpStatusCode.BadRequest, "Not a version hex id: '" + hex + "'");
            var bytes = new byte[16];
            for (var i = 0; i < 16; i++)
                bytes[i] = byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber);
            return new Guid(bytes);
        }

        private static string FolderIdPath(AccountData account, Guid folderId)
        {
            var path = new List<string>();
            for (Guid? id = folderId; id != null && account.Folders.ContainsKey(id.Value); id = (Guid?)account.Folders[id.Value]["ParentFolderId"])
                path.Insert(0, id.Value.ToString());
            return string.Join("/", path);
        }

        // An upload is a multipart body: 'rawfile' (the file) and 'settings' (a DocumentForm as JSON).
        private static Tuple<string, byte[]> UploadedFile(StubRequest request, out JObject settings)
        {
            var parts = request.Multipart();
            if (!parts.TryGetValue("rawfile", out var file) || !parts.TryGetValue("settings", out var settingsPart))
                throw new StubException(HttpStatusCode.BadRequest, "The parts 'rawfile' and 'settings' are required");
            settings = JObject.Parse(Encoding.UTF8.GetString(settingsPart.Item2));
            return file;
        }

        private StubResponse Upload(AccountData account, StubRequest request)
        {
            var file = UploadedFile(request, out var settings);
            var fileName = file.Item1 ?? (string)settings["FileName"];
            var policyId = (Guid?)settings["PolicyId"] ?? throw new StubException(HttpStatusCode.BadRequest, "PolicyId is required");
            Find(account.Policies, policyId, "Policy");
            var folderId = (Guid?)settings["FolderId"] ?? throw new StubException(HttpStatusCode.BadRequest, "FolderId is required");
            Find(account.Folders, folderId, "Folder");
            var id = Guid.NewGuid();
            var document = new JObject
            {
                ["Id"] = id,
                ["InternalId"] = ++_internalIds,
                ["AccountId"] = account.Account["Id"],
                ["FolderId"] = folderId,
                ["FolderIdPath"] = FolderIdPath(account, folderId),
                ["Title"] = (string)settings["Title"] ?? (string)settings["FileName"] ?? fileName,
                ["FileName"] = (string)settings["FileName"],
                ["PolicyId"] = policyId,
                ["ExternalKey"] = (string)settings["ExternalKey"],
                ["EnableVersionNotification"] = (bool?)settings["EnableVersionNotification"] ?? true,
                ["Tags"] = settings["Tags"] is JArray tags ? tags : new JArray(),
                ["Type"] = ContentTypes.TryGetValue(Path.GetExtension(fileName ?? ""), out var type) ? type : "oth",
                ["CreatedOn"] = DateTime.UtcNow,
                ["Status"] = "Active"
            };
            account.Documents[id] = document;
            var version = NewVersion(account, document, fileName, file.Item2, (string)settings["VersionName"], (bool?)settings["AsyncAPI"] ?? false);
            return Created(VersionOut(account, version), version["Id"], "Version");
        }

        private StubResponse Reupload(AccountData account, StubRequest request, Guid documentId)
        {
            var document = FindDocument(account, documentId);
            var file = UploadedFile(request, out var settings);
            var policyId = (Guid?)settings["PolicyId"];
            if (policyId != null)
                document["PolicyId"] = Find(account.Policies, policyId.Value, "Policy")["Id"];
            var folderId = (Guid?)settings["FolderId"];
            if (folderId != null)
            {
                document["FolderId"] = Find(account.Folders, folderId.Value, "Folder")["Id"];
                document["FolderIdPath"] = FolderIdPath(account, folderId.Value);
            }
            if (!string.IsNullOrEmpty((string)settings["Title"]))
                document["Title"] = (string)settings["Title"];
            var version = NewVersion(account, document, file.Item1 ?? (string)settings["FileName"], file.Item2,
                (string)settings["VersionName"], (bool?)settings["AsyncAPI"] ?? false);
            return Json(HttpStatusCode.OK, VersionOut(account, version), "new version " + version["Id"]);
        }

        private StubResponse GetDocuments(AccountData account, StubRequest request)
        {
            if (request.Query.TryGetValue("id", out var id))
                return Json(HttpStatusCode.OK, FindDocument(account, ParseId(id)));
            return Json(HttpStatusCode.OK, Paged(Filter(account.Documents.Values, request)));
        }

        private StubResponse DeleteDocuments(AccountData account, List<Guid> ids)
        {
            foreach (var id in ids)
                FindDocument(account, id);
            foreach (var id in ids)
            {
                account.Documents.Remove(id);
                foreach (var version in account.Versions.Values.Where(v => (Guid)v["DocumentId"] == id).ToList())
                {
                    account.Versions.Remove((Guid)version["Id"]);
                    account.Files.Remove((Guid)version["Id"]);
                    account.RawFiles.Remove((Guid)version["Id"]);
                }
            }
            return Empty(HttpStatusCode.OK, "deleted " + string.Join(", ", ids));
        }

        private StubResponse MostRecentVersions(AccountData account, StubRequest request)
        {
            var documents = Filter(account.Documents.Values, request).ToList();
            var versions = documents.OrderBy(d => (int)d["InternalId"]).Select(d => LatestVersion(account, d)).ToList();
            IEnumerable<JObject> page = versions;
            if (request.Query.TryGetValue("page", out var pageText) && !string.IsNullOrWhiteSpace(pageText))
            {
                var pageObject = JObject.Parse(pageText);
                var size = (int)pageObject["size"];
                page = versions.Skip((int)pageObject["index"] * size).Take(size);
            }
            var result = Paged(page.Select(v => VersionOut(account, v)));
            result["TotalRecords"] = versions.Count;
            return Json(HttpStatusCode.OK, result);
        }

        // doc/reprocess: records the request, applies the policies it names and queues the versions it selects again.
        private StubResponse Reprocess(AccountData account, StubRequest request)
        {
            var context = request.Json();
            var versionId = (Guid?)context["VersionId"];
            var folderId = (Guid?)context["FolderId"];
            if (versionId == null && folderId == null)
                throw new StubException(HttpStatusCode.BadRequest, "VersionId or FolderId is required");
            _reprocessRequests.Add(context);

            var versions = new List<JObject>();
            if (versionId != null && account.Versions.TryGetValue(versionId.Value, out var version))
                versions.Add(version);
            if (folderId != null)
                versions.AddRange(account.Documents.Values.Where(d => (Guid?)d["FolderId"] == folderId).Select(d => LatestVersion(account, d)));
            var restrict = context["RestritProcessingForContentType"] as JArray;
            var policies = context["SetPoliciesForContentType"] as JObject;
            var queued = 0;
            foreach (var selected in versions.Distinct())
            {
                var document = FindDocument(account, (Guid)selected["DocumentId"]);
                var type = (string)document["Type"];
                if (restrict != null && restrict.Count > 0 && !restrict.Any(t => string.Equals((string)t, type, StringComparison.OrdinalIgnoreCase)))
                    continue;
                var policyId = (Guid?)context["PolicyId"] ?? (Guid?)policies?.Properties()
                    .FirstOrDefault(p => string.Equals(p.Name, type, StringComparison.OrdinalIgnoreCase))?.Value;
                if (policyId != null && account.Policies.ContainsKey(policyId.Value))
                    document["PolicyId"] = policyId.Value;
                Process(account, selected, true);
                queued++;
            }
            return Empty(HttpStatusCode.OK, "reprocess " + (versionId != null ? "version " + versionId : "folder " + folderId) +
                ": " + queued + " version(s) queued");
        }

        private StubResponse Download(AccountData account, Guid versionId)
        {
            FindVersion(account, versionId);
            if (!account.Files.TryGetValue(versionId, out var bytes))
                throw new StubException(HttpStatusCode.Conflict, "Version " + versionId + " is not processed yet");
            return new StubResponse { Status = HttpStatusCode.OK, ContentType = "application/pdf", Body = bytes, Note = bytes.Length + " bytes" };
        }

        private StubResponse CreateUnique(AccountData account, JObject unique)
        {
            var docCode = (string)unique["DocCode"];
            var externalKey = (string)unique["ExternalKey"];
            var version = account.Versions.Values.OrderBy(v => (int)v["InternalId"]).LastOrDefault(v =>
                (!string.IsNullOrEmpty(docCode) && string.Equals((string)v["DocCode"], docCode, StringComparison.OrdinalIgnoreCase)) ||
                (string.IsNullOrEmpty(docCode) && !string.IsNullOrEmpty(externalKey) && (string)v["ExternalKey"] == externalKey))
                ?? throw new StubException(HttpStatusCode.NotFound, "No version with DocCode '" + docCode + "' or ExternalKey '" + externalKey + "'");
            var response = Download(account, (Guid)version["Id"]);
            var copyId = (string)unique["UniqueDocCopyId"] ?? Guid.NewGuid().ToString("N");
            response.Body = response.Body.Concat(Encoding.ASCII.GetBytes("\n%UniqueDocCopyId " + copyId + "\n")).ToArray();
            response.Note = "unique copy " + copyId + " of version " + version["Id"];
            return response;
        }

        private StubResponse Copy(AccountData account, JObject request)
        {
            var source = FindVersion(account, (Guid?)request["VersionId"] ?? Guid.Empty);
            var sourceDocument = FindDocument(account, (Guid)source["DocumentId"]);
            if (!account.RawFiles.TryGetValue((Guid)source["Id"], out var raw))
                throw new StubException(HttpStatusCode.NotFound, "Version " + source["Id"] + " has no file");
            var folderId = (Guid?)request["DestinationFolderId"] ?? (Guid)sourceDocument["FolderId"];
            Find(account.Folders, folderId, "Folder");
            var policyId = (Guid?)request["PolicyId"];
            if (policyId != null)
                Find(account.Policies, policyId.Value, "Policy");
            var document = (JObject)sourceDocument.DeepClone();
            var id = Guid.NewGuid();
            document["Id"] = id;
            document["InternalId"] = ++_internalIds;
            document["FolderId"] = folderId;
            document["FolderIdPath"] = FolderIdPath(account, folderId);
            document["PolicyId"] = policyId ?? (Guid?)sourceDocument["PolicyId"];
            document["Title"] = (string)request["FileName"] ?? (string)sourceDocument["Title"];
            document["CreatedOn"] = DateTime.UtcNow;
            account.Documents[id] = document;
            var version = NewVersion(account, document, (string)source["OriginalFileName"], raw, (string)source["Name"], (bool?)request["AsyncAPI"] ?? false);
            return Created(VersionOut(account, version), version["Id"], "Version");
        }

        private StubResponse CreateFolder(AccountData account, JObject folder)
        {
            if (string.IsNullOrWhiteSpace((string)folder["Name"]))
                throw new StubException(HttpStatusCode.BadRequest, "Name is required");
            var parentId = (Guid?)folder["ParentFolderId"] ?? account.Folders.Values.First(f => f["ParentFolderId"].Type == JTokenType.Null)["Id"].Value<Guid>();
            Find(account.Folders, parentId, "Parent folder");
            var id = Guid.NewGuid();
            folder["Id"] = id;
            folder["ParentFolderId"] = parentId;
            account.Folders[id] = folder;
            folder["FolderIdPath"] = FolderIdPath(account, id);
            return Created(folder, id, "Folder");
        }

        private StubResponse CreateAccount(StubRequest request)
        {
            var account = request.Json();
            if (string.IsNullOrWhiteSpace((string)account["Name"]))
                throw new StubException(HttpStatusCode.BadRequest, "Name is required");
            var id = (Guid?)account["Id"] ?? Guid.Empty;
            if (id == Guid.Empty)
                id = Guid.NewGuid();
            if (_accounts.ContainsKey(id))
                throw new StubException(HttpStatusCode.Conflict, "Account " + id + " exists");
            account["Id"] = id;
            _accounts[id] = NewAccount(account);
            request.User.AccountIds.Add(id);
            return Created(account, id, "Account");
        }

        private StubResponse UpdateAccount(Guid id, JObject account)
        {
            if (!_accounts.TryGetValue(id, out var data))
                throw new StubException(HttpStatusCode.NotFound, "Account " + id + " not found");
            if (string.IsNullOrWhiteSpace((string)account["Name"]))
                throw new StubException(HttpStatusCode.BadRequest, "Name is required");
            account["Id"] = id;
            account["InternalId"] = data.Account["InternalId"];
            data.Account = account;
            data.PortalSettings["AccountName"] = account["Name"];
            return Json(HttpStatusCode.OK, account, "updated " + id);
        }

        private StubResponse DeleteAccount(Guid id)
        {
            if (!_accounts.Remove(id))
                throw new StubException(HttpStatusCode.NotFound, "Account " + id + " not found");
            foreach (var each in _users.Values)
                each.AccountIds.Remove(id);
            return Empty(HttpStatusCode.OK, "deleted " + id);
        }

        private StubResponse CreateStaffUser(AccountData account, JObject staffUser)
        {
            var username = (string)staffUser["Username"];
            if (string.IsNullOrWhiteSpace(username))
                throw new StubException(HttpStatusCode.BadRequest, "Username is required");
            if (account.StaffUsers.Values.Any(u => string.Equals((string)u["Username"], username, StringComparison.OrdinalIgnoreCase)))
                throw new StubException(HttpStatusCode.Conflict, "Staff user " + username + " exists");
            staffUser.Remove("Password");
            return Create(account.StaffUsers, staffUser, "Username", "staffUser");
        }

        // Outlook permission: each e-mail becomes (or already is) a reader allowed to open each listed document.
        private StubResponse OutlookPermission(AccountData account, JObject request)
        {
            var documents = (request["Documents"] as JArray ?? new JArray()).Select(d => FindDocument(account, (Guid)d["DocumentId"])).ToList();
            var emails = (request["Emails"] as JArray ?? new JArray()).Select(e => (string)e).ToList();
            if (emails.Count == 0 || documents.Count == 0)
                throw new StubException(HttpStatusCode.BadRequest, "Emails and Documents are required");
            foreach (var email in emails)
            {
                var reader = account.Readers.Values.FirstOrDefault(r => string.Equals((string)r["Username"], email, StringComparison.OrdinalIgnoreCase));
                if (reader == null)
                {
                    reader = new JObject { ["Id"] = Guid.NewGuid().ToString(), ["Username"] = email };
                    account.Readers[(string)reader["Id"]] = reader;
                }
                foreach (var document in documents)
                    account.Permissions.Add(PermissionKey((string)reader["Id"], (Guid)document["Id"]));
            }
            return Empty(HttpStatusCode.OK, emails.Count + " reader(s) permitted on " + documents.Count + " document(s)");
        }
    }
}
