// Part of the stand-in for the EIP server (reader authorization): readers, access policies, account settings,
// permissions, groups, reader usage, time zones, locations and the reader's unlock form submit, held in memory per account.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace Brisalia.Stubs.PpdfServer
{
    public partial class PpdfServer
    {
        private static readonly string[] ReportTypes = { "Document" };

        private Func<AccountData, StubResponse> FindEipHandler(StubRequest request, string[] resource)
        {
            var method = request.Method;
            switch (resource[0])
            {
                case "reader":
                    if (method == "POST" && resource.Length == 1) return a => CreateReader(a, request.Json());
                    if (method == "GET" && Is(resource, 1, "Username")) return a => Json(HttpStatusCode.OK, ReaderOut(FindReader(a, r =>
                        string.Equals((string)r["Username"], request.Arg("username"), StringComparison.OrdinalIgnoreCase))));
                    if (method == "GET" && resource.Length == 1) return a => Json(HttpStatusCode.OK, ReaderOut(FindReader(a, r =>
                        (string)r["Id"] == request.Arg("id"))));
                    break;
                case "accesspolicy":
                    if (method == "POST" && resource.Length == 1)
                        return a =>
                        {
                            var policy = request.Json();
                            var response = Create(a.AccessPolicies, policy, "Name", "AccessPolicy");
                            if ((bool?)policy["SetAsGlobal"] == true)
                                a.AccountSettings["GlobalAccessPolicy"] = policy["Id"];
                            return response;
                        };
                    break;
                case "accountsettings":
                    if (method == "GET" && resource.Length == 1) return a => Json(HttpStatusCode.OK, a.AccountSettings);
                    if (method == "PUT" && resource.Length == 1) return a => SetAccountSettings(a, request.Json());
                    break;
                case "permission":
                    if (method == "POST" && resource.Length == 1) return a => SetPermission(a, request.Json());
                    break;
                case "group":
                    if (method == "POST" && resource.Length == 1) return a => CreateGroup(a, request.Json());
                    if (method == "GET" && Is(resource, 1, "Name"))
                        return a => Json(HttpStatusCode.OK, a.Groups.Values.FirstOrDefault(g => string.Equals((string)g["Name"],
                            request.Arg("name"), StringComparison.OrdinalIgnoreCase))
                            ?? throw new StubException(HttpStatusCode.NotFound, "Group not found"));
                    if (method == "PUT" && resource.Length == 3 && resource[2].Equals("members", StringComparison.OrdinalIgnoreCase))
                        return a => UpdateMembers(a, resource[1], request.Json());
                    break;
                case "readerusage":
                    if (method == "GET" && resource.Length == 1) return a => UsageReport(a, request);
                    if (method == "DELETE" && resource.Length == 1) return a => ClearUsage(a, request);
                    break;
                case "timezone":
                    if (method == "GET" && resource.Length == 1)
                        return a => Json(HttpStatusCode.OK, new JArray(TimeZoneInfo.GetSystemTimeZones().DefaultIfEmpty(TimeZoneInfo.Utc)
                            .Select(z => new JObject { ["Id"] = z.Id, ["Name"] = z.DisplayName })));
                    break;
                case "availablelocations":
                    if (method == "GET" && resource.Length == 1)
                        return a => Json(HttpStatusCode.OK, new JArray(CultureInfo.GetCultures(CultureTypes.SpecificCultures)
                            .Select(c => { try { return new RegionInfo(c.Name); } catch (ArgumentException) { return null; } })
                            .Where(r => r != null && r.TwoLetterISORegionName.Length == 2)
                            .GroupBy(r => r.TwoLetterISORegionName).Select(g => g.First()).OrderBy(r => r.EnglishName)
                            .Select(r => new JObject { ["Name"] = r.EnglishName, ["Code"] = r.TwoLetterISORegionName })));
                    break;
            }
            return null;
        }

        private static string PermissionKey(string readerOrGroupId, Guid documentId) => readerOrGroupId + "|" + documentId;

        private static string UsageKey(string readerId, string documentId) => readerId + "|" + documentId;

        private static JObject FindReader(AccountData account, Func<JObject, bool> match)
        {
            return account.Readers.Values.FirstOrDefault(match) ?? throw new StubException(HttpStatusCode.NotFound, "Reader not found");
        }

        private static JObject ReaderOut(JObject reader)
        {
            var result = (JObject)reader.DeepClone();
            result.Remove("Password");
            return result;
        }

        private StubResponse CreateReader(AccountData account, JObject reader)
        {
            var username = (string)reader["Username"];
            if (string.IsNullOrWhiteSpace(username))
                throw new StubException(HttpStatusCode.BadRequest, "Username is required");
            if (account.Readers.Values.Any(r => string.Equals((string)r["Username"], username, StringComparison.OrdinalIgnoreCase)))
                throw new StubException(HttpStatusCode.Conflict, "Reader " + username + " exists");
            var id = Guid.NewGuid().ToString();
            reader["Id"] = id;
            account.Readers[id] = reader;
            return Created(ReaderOut(reader), id, "Reader");
        }

        private static StubResponse SetAccountSettings(AccountData account, JObject settings)
        {
            var global = (Guid?)settings["GlobalAccessPolicy"];
            if (global != null && !account.AccessPolicies.ContainsKey(global.Value))
                throw new StubException(HttpStatusCode.BadRequest, "Access policy " + global + " not found");
            account.AccountSettings.Merge(settings, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
            return Json(HttpStatusCode.OK, account.AccountSettings, "settings updated");
        }

        private static StubResponse SetPermission(AccountData account, JObject permission)
        {
            var readerId = (string)permission["ReaderId"];
            if (readerId == null || (!account.Readers.ContainsKey(readerId) && !account.Groups.ContainsKey(readerId)))
                throw new StubException(HttpStatusCode.NotFound, "Reader or group '" + readerId + "' not found");
            var documentId = (Guid?)permission["DocumentId"] ?? Guid.Empty;
            FindDocument(account, documentId);
            account.Permissions.Add(PermissionKey(readerId, documentId));
            return Json(HttpStatusCode.Created, permission, "permitted " + readerId + " on " + documentId);
        }

        private StubResponse CreateGroup(AccountData account, JObject group)
        {
            var name = (string)group["Name"];
            if (string.IsNullOrWhiteSpace(name))
                throw new StubException(HttpStatusCode.BadRequest, "Name is required");
            if (account.Groups.Values.Any(g => string.Equals((string)g["Name"], name, StringComparison.OrdinalIgnoreCase)))
                throw new StubException(HttpStatusCode.Conflict, "Group " + name + " exists");
            var readers = Ids(group["ReaderIds"]);
            var groups = Ids(group["GroupIds"]);
            var missing = readers.Where(r => !account.Readers.ContainsKey(r)).Concat(groups.Where(g => !account.Groups.ContainsKey(g))).ToList();
            if (missing.Any())
                throw new StubException(HttpStatusCode.BadRequest, "Unknown members: " + string.Join(", ", missing));
            var id = Guid.NewGuid().ToString();
            group["Id"] = id;
            group["ReaderIds"] = new JArray(readers);
            group["GroupIds"] = new JArray(groups);
            account.Groups[id] = group;
            return Created(group, id, "Group");
        }

        private static List<string> Ids(JToken token)
        {
            return (token as JArray ?? new JArray()).Select(t => (string)t).Distinct().ToList();
        }

        // Members added are readers or groups.
        private static StubResponse UpdateMembers(AccountData account, string id, JObject update)
        {
            if (!account.Groups.TryGetValue(id, out var group))
                throw new StubException(HttpStatusCode.NotFound, "Group " + id + " not found");
            var readers = Ids(group["ReaderIds"]);
            var groups = Ids(group["GroupIds"]);
            foreach (var added in Ids(update["AddedIds"]))
            {
                if (account.Readers.ContainsKey(added))
                    readers.Add(added);
                else if (account.Groups.ContainsKey(added))
                    groups.Add(added);
                else
                    throw new StubException(HttpStatusCode.BadRequest, "Unknown member " + added);
            }
            var removed = Ids(update["RemovedIds"]);
            group["ReaderIds"] = new JArray(readers.Distinct().Except(removed));
            group["GroupIds"] = new JArray(groups.Distinct().Except(removed));
            return Json(HttpStatusCode.OK, group, "members of " + group["Name"] + " updated");
        }

        private static HashSet<string> GroupsWithin(AccountData account, string groupId)
        {
            var found = new HashSet<string>();
            var pending = new Stack<string>(new[] { groupId });
            while (pending.Count > 0)
            {
                foreach (var inner in Ids(account.Groups[pending.Pop()]["GroupIds"]))
                    if (found.Add(inner))
                        pending.Push(inner);
            }
            return found;
        }

        // The groups that hold a reader, directly or through other groups.
        private static IEnumerable<string> GroupsOf(AccountData account, string readerId)
        {
            return account.Groups.Keys.Where(g => GroupsWithin(account, g).Concat(new[] { g })
                .Any(inner => Ids(account.Groups[inner]["ReaderIds"]).Contains(readerId)));
        }

        private static string ReportType(StubRequest request)
        {
            var report = request.Arg("report");
            if (!ReportTypes.Contains(report))
                throw new StubException(HttpStatusCode.BadRequest, "Unknown report '" + report + "'");
            return report;
        }

        private static StubResponse UsageReport(AccountData account, StubRequest request)
        {
            ReportType(request);
            var readerId = request.Arg("reader");
            FindReader(account, r => (string)r["Id"] == readerId);
            var rows = account.Usage.Where(u => u.Key.StartsWith(readerId + "|")).Select(u =>
            {
                var documentId = u.Key.Substring(readerId.Length + 1);
                account.Documents.TryGetValue(Guid.Parse(documentId), out var document);
                return new JObject { ["DocumentId"] = documentId, ["Name"] = (string)document?["Title"], ["OpenCount"] = u.Value };
            }).ToList();
            var sort = request.Query.TryGetValue("sort", out var s) && !string.IsNullOrEmpty(s) ? s : "Name";
            rows = rows.OrderBy(r => Text(r[sort] ?? "")).ToList();
            IEnumerable<JObject> page = rows;
            if (request.Query.TryGetValue("page", out var pageText) && !string.IsNullOrEmpty(pageText))
            {
                var parts = pageText.Split(',');
                var size = int.Parse(parts[1]);
                page = rows.Skip(int.Parse(parts[0]) * size).Take(size);
            }
            var result = Paged(page);
            result["TotalRecords"] = rows.Count;
            return Json(HttpStatusCode.OK, result);
        }

        private static StubResponse ClearUsage(AccountData account, StubRequest request)
        {
            ReportType(request);
            var readerId = request.Arg("reader");
            var documentId = request.Arg("documentId");
            var id = request.Arg("id");
            var cleared = account.Usage.Keys.Where(key =>
            {
                var parts = key.Split('|');
                return (readerId == null || parts[0] == readerId) && (documentId == null || string.Equals(parts[1], documentId, StringComparison.OrdinalIgnoreCase)) &&
                       (id == null || parts[0] == id || string.Equals(parts[1], id, StringComparison.OrdinalIgnoreCase));
            }).ToList();
            foreach (var key in cleared)
                account.Usage.Remove(key);
            return Empty(HttpStatusCode.OK, cleared.Count + " usage row(s) cleared");
        }

        // Unlock/OnFormSubmit: the reader's username and password, the permission on the document and the global
        // access policy's open limit decide; each unlock counts as one open in the reader's usage.
        private StubResponse UnlockOnFormSubmit(StubRequest request)
        {
            var context = request.Json();
            var accountId = (Guid?)context["AccountId"] ?? Guid.Empty;
            if (!_accounts.TryGetValue(accountId, out var account))
                throw new StubException(HttpStatusCode.NotFound, "Account " + accountId + " not found");
            var version = FindVersion(account, (Guid?)context.SelectToken("DocVersion.Id") ?? Guid.Empty);
            var documentId = (Guid)version["DocumentId"];
            var username = (string)context.SelectToken("FormFields.Username.TextValue");
            var password = (string)context.SelectToken("FormFields.Password.TextValue");

            var reader = account.Readers.Values.FirstOrDefault(r => string.Equals((string)r["Username"], username, StringComparison.OrdinalIgnoreCase));
            string refusal = null;
            if (reader == null || reader["Password"] == null || (string)reader["Password"] != password)
                refusal = "Invalid username or password";
            else
            {
                var readerId = (string)reader["Id"];
                if (!new[] { readerId }.Concat(GroupsOf(account, readerId)).Any(id => account.Permissions.Contains(PermissionKey(id, documentId))))
                    refusal = "The reader has no permission on this document";
                else
                {
                    var globalPolicy = (Guid?)account.AccountSettings["GlobalAccessPolicy"];
                    var openLimit = globalPolicy != null && account.AccessPolicies.TryGetValue(globalPolicy.Value, out var policy) ? (int?)policy["OpenLimit"] : null;
                    account.Usage.TryGetValue(UsageKey(readerId, documentId.ToString()), out var opens);
                    if (openLimit != null && openLimit >= 0 && opens >= openLimit)
                        refusal = "The open limit of " + openLimit + " is reached";
                    else
                        account.Usage[UsageKey(readerId, documentId.ToString())] = opens + 1;
                }
            }
            var result = new JObject
            {
                ["VersionNumber"] = version["Name"],
                ["Result"] = refusal == null ? "UnlockDocument" : "DoNotUnlockDocument",
                ["Message"] = refusal ?? "Unlocked",
                ["TransactionTokens"] = refusal == null ? new JObject { ["_userId_"] = reader["Id"], ["_userName_"] = reader["Username"] } : new JObject()
            };
            return Json(HttpStatusCode.OK, result, (refusal ?? "unlocked") + " for " + username);
        }
    }
}
