/*
 * Wraps one shared HttpClient to call two REST services: a document service under the ppdf base
 * URI and a second service under the eip base URI. Most calls build a request through
 * PpdfMessageFactory and pass it to SendAsync or ValidateHttpResponse, which compare the status
 * against the one expected and turn any other status into an exception. The remaining calls use
 * HttpClient extension helpers with account and session token headers from CreateSessionHeaders.
 * Login is a two-step challenge-response: LoginChallenge obtains a server nonce, then
 * LoginChallengeResponse sends an HMAC-SHA1 built from both nonces and the password. Timeout and
 * Dispose act on the same HttpClient that every request goes through.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Brisalia.Auth.Contracts;
using Brisalia.Auth.Contracts.Reports;
using Brisalia.Commons;
using Brisalia.Commons.Client.Http;
using Brisalia.Commons.Security;
using System.Net.Http.Formatting;
using Brisalia.WebViewer.Contracts;
using Brisalia.WebViewer.Contracts.Portal;    
using OutlookPermissionRequest = Brisalia.WebViewer.Contracts.OutlookPermissionRequest;

namespace Brisalia.ppdf.Client
{
    using Brisalia.ppdf.Contracts;

    /// <summary>
    /// Implements both client interfaces over one HttpClient field, so a single instance serves
    /// both base URIs and must be disposed to release that client.
    /// </summary>
    public class Client : IPpdfClient, IEipClient, IDisposable
    {
        /// <summary>
        /// Header names that CreateSessionHeaders pairs with the account and session tokens on
        /// requests that do not go through the message factory.
        /// </summary>
        private const string KEY_API_SESSION_TOKEN = "X-VITR-SESSION-TOKEN";
        private const string KEY_API_ACCOUNT_TOKEN = "X-VITR-ACCOUNT-TOKEN";
        /// <summary>
        /// Built once in each constructor from both base URIs; it produces the HttpRequestMessage
        /// objects for the factory-based calls.
        /// </summary>
        private PpdfMessageFactory _ppdfMessageFactory;
        /// <summary>
        /// Stays null when the Uri constructor is called without eipUrl; new Uri(null, string) then
        /// throws ArgumentNullException in the methods that build eip addresses this way.
        /// </summary>
        private readonly Uri _eipUri;
        private readonly Uri _ppdfUri;
        /// <summary>
        /// Reads and writes the shared HttpClient's timeout; HttpClient throws
        /// InvalidOperationException if this is changed after its first request has been sent.
        /// </summary>
        public TimeSpan Timeout {
            get {
                return _httpClient.Timeout;
            }
            set {
                _httpClient.Timeout = value;
            }
        }

        /// <summary>
        /// Shared by every request; Dispose sets it to null.
        /// </summary>
        private HttpClient _httpClient = new HttpClient();

        /// <summary>
        /// Parses both strings eagerly, so a null URL throws ArgumentNullException and a malformed
        /// one throws UriFormatException before any request is made.
        /// </summary>
        public Client(string ppdfUrl, string eipUrl)
        {
            _ppdfUri = new Uri(ppdfUrl);
            _eipUri = new Uri(eipUrl);
            _ppdfMessageFactory = new PpdfMessageFactory(_ppdfUri, _eipUri);
        }

        /// <summary>
        /// Takes already-built URIs; eipUrl may be omitted when only ppdf calls are needed.
        /// </summary>
        public Client(Uri ppdfUrl, Uri eipUrl = null)
        {
            _ppdfUri = ppdfUrl;
            _eipUri = eipUrl;
            _ppdfMessageFactory = new PpdfMessageFactory(_ppdfUri, _eipUri);
        }
        
        /// <summary>
        /// A fresh GUID is used as the client nonce for each login, and the same value must reach
        /// both steps because it is sent with the challenge and also mixed into the hash.
        /// </summary>
        public async Task<ResponseResponse> PpdfLogin(Credentials request)
        {
            var clientNonce = Guid.NewGuid();
            var nonce = await LoginChallenge(clientNonce);
            return await LoginChallengeResponse(request, clientNonce, nonce);
        }

        /// <summary>
        /// Second login step; it succeeds only on 200 OK, unlike LoginChallenge, which requires 201
        /// Created.
        /// </summary>
        private async Task<ResponseResponse> LoginChallengeResponse(Credentials request, Guid clientNonce,
            ChallengeResponse nonce)
        {
            var responseContext = new ResponseContext
            {
                ClientNonce = clientNonce,
                UserName = request.Login,
                ApplicationId = "Outlook Plugin"
            };
            // The key is the password and the message is the client nonce GUID in its default
            // 36-character hyphenated form, followed by the server nonce's string form and then
            // the password. Hash returns the digest as 40 uppercase hex characters.
            responseContext.ClientHash =
                Hash(request.Password, responseContext.ClientNonce + nonce.ServerNonce.ToString() + request.Password);
            HttpRequestMessage msg = _ppdfMessageFactory.CreateLoginResponseRequest(responseContext);
            var resp = await _httpClient.SendAsync(msg);
            // Any other status, including 401, becomes an IOException carrying only the server's
            // error text, without the status codes that ValidateHttpResponse adds.
            if (resp.StatusCode != HttpStatusCode.OK)
            {
                throw new IOException(await ExtractErrorMessage(resp));
            }
            return await DeserializeMessage<ResponseResponse>(resp);
        }

        /// <summary>
        /// First login step: posts the client nonce and returns the server's challenge, which
        /// carries the server nonce.
        /// </summary>
        private async Task<ChallengeResponse> LoginChallenge(Guid clientNonce)
        {
            var challengeContext = new ChallengeContext
            {
                ClientNonce = clientNonce
            };

            HttpRequestMessage msg = _ppdfMessageFactory.CreateLoginChallengeRequest(challengeContext);
            var resp = await _httpClient.SendAsync(msg);

            // The challenge is treated as a resource creation, so only 201 Created counts as
            // success here.
            if (resp.StatusCode != HttpStatusCode.Created)
            {
                throw new IOException(await ExtractErrorMessage(resp));
            }
            return await DeserializeMessage<ChallengeResponse>(resp);
        }

        /// <summary>
        /// Uploads a new document. The file name defaults to the path's name without extension, and
        /// the title copies it. Policy and folder are resolved with extra requests before the
        /// upload, which succeeds only on 201 Created.
        /// </summary>
        public async Task<Version> UploadPDF(RequestContext session, string filePath, string policyId, string dirName, string name = null, bool asyncApi = false, string externalKey = "")
        {
            var document = new DocumentForm
                {
                    FileName = string.IsNullOrEmpty(name) ? Path.GetFileNameWithoutExtension(filePath) : name,
                    EnableVersionNotification = true,
                    SkipPages = "",
                    ExternalKey = externalKey
                }
                ;
            document.Title = document.FileName;
            // These two awaits run one after the other; each may make one or more requests, and
            // GetFolderId may create a folder as a side effect.
            document.PolicyId = await GetPolicyId(session, policyId);
            document.FolderId = await GetFolderId(session, dirName);
            // The version name is a 14-digit local-time stamp in year-month-day-hour-minute-second
            // order, so two uploads within the same second receive identical version names.
            document.VersionName = DateTime.Now.ToString("yyyyMMddHHmmss");
            document.AsyncAPI = asyncApi;
            
            return await SendAsync<Version>(_ppdfMessageFactory.CreateUploadPDFRequest(session, filePath, document), HttpStatusCode.Created);
        }

        /// <summary>
        /// Uploads a new document or adds a version to an existing one with the same title in the
        /// folder. Unlike UploadPDF, the name defaults to the file name with its extension, and the
        /// policy and folder are used as given.
        /// </summary>
        public async Task<Version> UploadOrUpdatePDFTrueAsync(RequestContext session, string filePath, string name, Guid policyId,
            Guid folderId, string title = null)
        {
            name = string.IsNullOrEmpty(name) ? Path.GetFileName(filePath) : name;
            // When the first title lookup misses, a second lookup toggles the extension:
            // "report.pdf" is retried as "report", while "report" is retried as "report.pdf".
            var existingDoc = await FindByDocName(session, folderId, name);
            if (existingDoc == null || existingDoc.Id == Guid.Empty)
            {
                existingDoc = await FindByDocName(session, folderId, Path.HasExtension(name)?Path.GetFileNameWithoutExtension(name):name+".pdf");
            }

            Version version = null;
            // For an existing document, its latest version is fetched only so its ExternalKey can
            // be carried over.
            if (existingDoc != null && existingDoc.Id != Guid.Empty)
            {
                version = await _httpClient.GetForJson<Version>(_ppdfUri.MakeRelative($"/api/2.0/Version/LatestByDocumentId/{existingDoc.Id}"),
                    headers: CreateSessionHeaders(session));
            }

            // For a new document, notifications are enabled and the title comes from the title
            // argument or else the name. An existing document keeps its own title as both file
            // name and title, and keeps its notification flag. ExternalKey comes from the latest
            // version first, then the existing document, and is otherwise empty.
            var document = new DocumentDialogUpdate
            {
                FileName = existingDoc == null || existingDoc.Id == Guid.Empty ? name: existingDoc.Title,
                EnableVersionNotification = existingDoc == null || existingDoc.Id == Guid.Empty || existingDoc.EnableVersionNotification,
                SkipPages = "",
                ExternalKey = version != null ? version.ExternalKey : existingDoc == null || existingDoc.Id == Guid.Empty ? "" : existingDoc.ExternalKey,
                Title = existingDoc == null || existingDoc.Id == Guid.Empty ? string.IsNullOrEmpty(title) ? name : title : existingDoc.Title,
                PolicyId = policyId,
                FolderId = folderId,
                AsyncAPI = true,
                VersionName = DateTime.Now.ToString("yyyyMMddHHmmss")
            };

            // The same new-document test selects the endpoint: a new upload must return 201
            // Created, while a reupload to the existing id must return 200 OK.
            if (existingDoc == null || existingDoc.Id == Guid.Empty)
            {
                return await SendAsync<Version>(_ppdfMessageFactory.CreateUploadPDFRequest(session, filePath, document), HttpStatusCode.Created);
            }
            else
            {
                return await SendAsync<Version>(_ppdfMessageFactory.CreateReuploadPDFRequest(session, filePath, document, existingDoc.Id.ToString()),
                    HttpStatusCode.OK);
            }
        }

        /// <summary>
        /// Filters by folder and exact title using a compact JSON array of two objects, for example
        /// [{"Folder.Id":"&lt;guid&gt;"},{"Title":"a.pdf"}], which is URL-escaped into the query. A
        /// null name is sent as an empty title.
        /// </summary>
        public async Task<Document> FindByDocName(RequestContext session, Guid folderId, string docName)
        {
            var filter = Uri.EscapeDataString(JsonConvert.SerializeObject(new object[]
            {
                new JObject {["Folder.Id"] = folderId},
                new JObject
                {
                    ["Title"] = docName ?? string.Empty
                }
            }, Formatting.None));

            var documents = await _httpClient.GetForJson<PagedContract<Document>>(_ppdfUri.MakeRelative($"/api/2.0/Doc?filter={filter}"),
                headers: CreateSessionHeaders(session));

            // Returns null when the response is null, reports zero records, or has no results;
            // otherwise it returns the first match.
            return documents == null || documents.TotalRecords == 0 || !documents.Results.Any() ? null : documents.Results.First();
        }

        /// <summary>
        /// Adds a version to a known document id. The new version keeps the document's current
        /// folder, looked up first, while the title and file name are taken from the file path
        /// without extension.
        /// </summary>
        public async Task<Version> ReuploadPDF(RequestContext session, string filePath, string documentId, string policyId)
        {
            var document = new DocumentDialogUpdate
                {
                    FileName = Path.GetFileNameWithoutExtension(filePath),
                    EnableVersionNotification = true,
                    Title = Path.GetFileNameWithoutExtension(filePath),
                    SkipPages = "",
                    ExternalKey = ""
                };
            document.PolicyId = await GetPolicyId(session, policyId);
            document.FolderId = await GetDocumentFolderId(session, documentId);
            document.VersionName = DateTime.Now.ToString("yyyyMMddHHmmss");

            return await SendAsync<Version>(_ppdfMessageFactory.CreateReuploadPDFRequest(session, filePath, document, documentId),
                HttpStatusCode.OK);
        }

        /// <summary>
        /// Only the 200 OK status is checked; any response body is ignored.
        /// </summary>
        public async Task Reprocess(RequestContext session, ReprocessContext reprocessContext)
        {
            HttpRequestMessage msg = _ppdfMessageFactory.CreateReprocessRequest(session, reprocessContext);
            await ValidateHttpResponse(await _httpClient.SendAsync(msg), HttpStatusCode.OK);
        }

        public async Task<PagedContract<Version>> GetMostRecentVersionsByFolderId(RequestContext session, Guid folderId, Page page)
        {
            // The folder filter uses single-quoted pseudo-JSON. A page with Index 2 and Size 50
            // becomes "{ index: 2, size:50 }", and a null page sends an empty string.
            HttpRequestMessage msg = _ppdfMessageFactory.CreateGetMostRecentVersionsRequest(session, $"[{{ 'Folder.Id':'{folderId}'}}]", page == null ? "" : $"{{ index: {page.Index}, size:{page.Size} }}");
            return await SendAsync<PagedContract<Version>>(msg, HttpStatusCode.OK);
        }

        /// <summary>
        /// Common path for factory requests: send, validate the status against the expected code,
        /// then deserialize the JSON body into T.
        /// </summary>
        private async Task<T> SendAsync<T>(HttpRequestMessage msg, HttpStatusCode expected)
        {
            HttpResponseMessage resp = await _httpClient.SendAsync(msg);
            await ValidateHttpResponse(resp, expected);
            return await DeserializeMessage<T>(resp);
        }

        /// <summary>
        /// Reads the whole body as a string before deserializing, so the full response is held in
        /// memory.
        /// </summary>
        private static async Task<T> DeserializeMessage<T>(HttpResponseMessage resp)
        {
            return JsonConvert.DeserializeObject<T>(await resp.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// A matching status returns immediately. A 401 is reported as UnauthorizedAccessException
        /// with no message; any other mismatch becomes an IOException.
        /// </summary>
        private static async Task ValidateHttpResponse(HttpResponseMessage msg, HttpStatusCode expected)
        {
            if (msg.StatusCode == expected) return;
            if (msg.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new UnauthorizedAccessException();
            }
            // For example, expecting Created but receiving BadRequest produces lines reading
            // "Expected status code: Created" and "Response status code: BadRequest", followed by
            // the server's error text.
            var errorMessage = Environment.NewLine + "Expected status code: " + expected +
                               Environment.NewLine + "Response status code: " + msg.StatusCode + Environment.NewLine;
            errorMessage += await ExtractErrorMessage(msg);
            throw new IOException(errorMessage);
        }

        /// <summary>
        /// Returns the raw body unless the content type is JSON. MediaType excludes parameters, so
        /// "application/json; charset=utf-8" also matches. In that case the Message of a
        /// ValidationError is used instead, and it may be null.
        /// </summary>
        private static async Task<string> ExtractErrorMessage(HttpResponseMessage response)
        {
            var errorMessage = await response.Content.ReadAsStringAsync();
            // Any failure in this block is swallowed, such as a missing Content-Type header or a
            // body that is not valid JSON, and the raw body text is kept.
            try
            {
                if (response.Content.Headers.ContentType.MediaType == "application/json")
                {
                    errorMessage = JsonConvert.DeserializeObject<ValidationError>(errorMessage).Message;
                }
            }
            catch (Exception)
            {
            }
            return errorMessage;
        }

        /// <summary>
        /// ResponseHeadersRead lets the body stream straight into outputFile instead of being
        /// buffered first. The status is validated before copying, so nothing is written on
        /// failure. The stream is neither rewound nor closed here, and the returned response
        /// belongs to the caller.
        /// </summary>
        public async Task<HttpResponseMessage> DownloadPdf(RequestContext session, string url, Stream outputFile)
        {
            HttpRequestMessage msg = _ppdfMessageFactory.CreateDownloadPDFRequest(session, url);
            var response = await _httpClient.SendAsync(msg, HttpCompletionOption.ResponseHeadersRead);

            await ValidateHttpResponse(response, HttpStatusCode.OK);
            await response.Content.CopyToAsync(outputFile);
            return response;
        }

        /// <summary>
        /// The null check makes repeated calls harmless; after the first call, the field is null
        /// for every other member.
        /// </summary>
        public void Dispose()
        {
            if (_httpClient != null)
            {
                _httpClient.Dispose();
                _httpClient = null;
            }
        }

        /// <summary>
        /// Always downloads the policy list, then picks the policy with the requested id, else the
        /// one named "default", else the first one listed.
        /// </summary>
        private async Task<Guid> GetPolicyId(RequestContext session, string policyId)
        {
            PagedContract<Policy> accessPolicies;
            accessPolicies = await GetPolicies(session);
            Policy defaultAccessPolicy = null;
            if (!string.IsNullOrEmpty(policyId)) //load existing policy
            {
                // Guid.Parse runs inside the predicate, so a non-GUID policyId throws
                // FormatException only when the list has at least one policy.
                defaultAccessPolicy = accessPolicies.Results.FirstOrDefault(a => a.Id == Guid.Parse(policyId));
            }

            if (defaultAccessPolicy == null)
            {
                defaultAccessPolicy = accessPolicies.Results.FirstOrDefault(a => a.Name == "default");
            }

            if (defaultAccessPolicy == null)
            {
                defaultAccessPolicy = accessPolicies.Results.FirstOrDefault(); //just load the first it finds
            }
            // An empty policy list leaves nothing to choose, and a NullReferenceException is
            // raised explicitly.
            if (defaultAccessPolicy == null)
            {
                throw new NullReferenceException("Could not find any policy");
            }
            return defaultAccessPolicy.Id;
        }

        /// <summary>
        /// With a name, the first folder matching it is returned. If none matches, a folder with
        /// that name is created under "Main Folder", and the call must return 201 Created.
        /// </summary>
        public async Task<Guid> GetFolderId(RequestContext session, string dirName)
        {
            if (!string.IsNullOrEmpty(dirName))
            {
                var folderResult = await SendAsync<PagedContract<Folder>>(_ppdfMessageFactory.CreateDirsRequest(session, dirName),
                    HttpStatusCode.OK);
                if (folderResult.Results.Any())
                {
                    return folderResult.Results.First().Id;
                }

                var foldersResult = await SendAsync<PagedContract<Folder>>(_ppdfMessageFactory.CreateDirsRequest(session, "Main Folder"),
                    HttpStatusCode.OK);
                if (foldersResult.Results.Any())
                {
                    var mainFolderId = foldersResult.Results.First().Id;
                    var folder = await SendAsync<Folder>(_ppdfMessageFactory.CreateDirRequest(session, new Folder()
                    {
                        Name = dirName,
                        ParentFolderId = mainFolderId
                    }), HttpStatusCode.Created);
                    return folder.Id;
                }

            }
            // Reached when no name is given, or when "Main Folder" was not found above; that
            // lookup is then repeated here.
            var folderRes = await SendAsync<PagedContract<Folder>>(_ppdfMessageFactory.CreateDirsRequest(session, "Main Folder"),
                HttpStatusCode.OK);
            if (!folderRes.Results.Any())
            {
                // Falls back to root folders, those with a null parent; if this is also empty,
                // First throws InvalidOperationException.
                folderRes = await SendAsync<PagedContract<Folder>>(_ppdfMessageFactory.CreateGetFoldersRequest(session, "{'ParentFolderId':null}"),
                    HttpStatusCode.OK);
            }
            return folderRes.Results.First().Id;
        }

        /// <summary>
        /// An empty filter string is passed, so the folder list is not narrowed by any criteria.
        /// </summary>
        public async Task<PagedContract<Folder>> GetFolders(RequestContext session)
        {
            return await SendAsync<PagedContract<Folder>>(_ppdfMessageFactory.CreateGetFoldersRequest(session, ""),
                HttpStatusCode.OK);
        }

        /// <summary>
        /// Fetches the document to read its folder; Value throws InvalidOperationException when the
        /// document has no folder id.
        /// </summary>
        private async Task<Guid> GetDocumentFolderId(RequestContext session, string documentId)
        {
            Document findDoc;
            findDoc = await SendAsync<Document>(_ppdfMessageFactory.CreateFolderIdRequest(session, documentId), HttpStatusCode.OK);
            return findDoc.FolderId.Value;
        }

        /// <summary>
        /// Computes HMAC-SHA1 with UTF-8 bytes of both key and message. Each of the 20 digest bytes
        /// becomes two uppercase hex digits, so byte 0x0A becomes "0A", giving 40 characters in
        /// all.
        /// </summary>
        private string Hash(string key, string value)
        {
            UTF8Encoding encoding = new System.Text.UTF8Encoding();
            HMACSHA1 myhmacsha1 = new System.Security.Cryptography.HMACSHA1(encoding.GetBytes(key));
            byte[] byteArray = encoding.GetBytes(value);
            byte[] hashValue = myhmacsha1.ComputeHash(byteArray);
            string hex = "";
            foreach (byte x in hashValue)
            {
                hex += string.Format("{0:X2}", x);
            }
            return hex;
        }
        
        /// <summary>
        /// The only success status is 200 OK, and no response body is read.
        /// </summary>
        public async Task SetReaderPermission(OutlookPermissionRequest request, RequestContext session)
        {
            HttpRequestMessage msg = _ppdfMessageFactory.CreateReaderPermissionRequest(session, request);
            await ValidateHttpResponse(await _httpClient.SendAsync(msg), HttpStatusCode.OK);
        }

        public async Task<PagedContract<Policy>> GetPolicies(RequestContext session)
        {
            HttpRequestMessage msg = _ppdfMessageFactory.CreateGetPolicyRequest(session);
            return await SendAsync<PagedContract<Policy>>(msg, HttpStatusCode.OK);
        }


        /// <summary>
        /// The delete succeeds only on 200 OK.
        /// </summary>
        public async Task DeletePdf(RequestContext session, Guid docId)
        {
            HttpRequestMessage msg = _ppdfMessageFactory.CreateDeleteDocumentRequest(session, docId);
            await ValidateHttpResponse(await _httpClient.SendAsync(msg), HttpStatusCode.OK);
        }

        /// <summary>
        /// Deletes several documents in a single request; one 200 OK covers the whole batch.
        /// </summary>
        public async Task DeletePdfs(RequestContext session, Guid[] docIds)
        {
            HttpRequestMessage msg = _ppdfMessageFactory.CreateDeleteDocumentsRequest(session, docIds);
            await ValidateHttpResponse(await _httpClient.SendAsync(msg), HttpStatusCode.OK);
        }

        /// <summary>
        /// Submits credentials as a manual form submission to the eip service without session
        /// headers. The version and its Document must be non-null, because ids, policy and doc code
        /// are all read from them. The form field keys repeat the field names.
        /// </summary>
        public async Task<FormSubmitResult> UnlockUser(Credentials request, Guid accountId, Version version,
            string deviceId, string folderIdPath, string ipAddress, string contentType = "std")
        {
            FormSubmitContext formSubmitContext = new FormSubmitContext()
            {
                FormSubmitType = FormSubmitType.Manual,
                ClientDeviceId = deviceId,
                Version = version.Id.ToString(),
                ClientIpAddress = ipAddress,
                AccountId = accountId,
                DocVersion = new FormSubmitDocumentVersion
                {
                    Id = version.Id,
                    DocCode = version.DocCode,
                    ExternalKey = version.ExternalKey,
                    Doc = new FormSubmitDocument()
                    {
                        FolderIdPath = folderIdPath,
                        Id = version.DocumentId,
                        Policy = version.Document.Policy,
                        PolicyId = version.Document.PolicyId,
                        ContentType = contentType
                    },
                    Status = "Active"
                },
                FormFields = new Dictionary<string, FormField>()
                {
                    {
                        "Username", new FormField()
                        {
                            Name = "Username",
                            TextValue = request.Login
                        }
                    },
                    {
                        "Password", new FormField()
                        {
                            Name = "Password",
                            TextValue = request.Password
                        }
                    }
                }
            };
            // The relative path has no leading slash, so it resolves against the base path: a base
            // ending in "/app/" keeps the app segment, while a base ending in "/app" without a
            // trailing slash drops it.
            return await _httpClient.PostForJson<FormSubmitResult>(new Uri(_eipUri, "api/2.0/Unlock/OnFormSubmit"),
                formSubmitContext);
        }

        /// <summary>
        /// Returns the validated response with only its headers read; the caller must read and
        /// dispose it.
        /// </summary>
        public async Task<HttpResponseMessage> CreateAccount(RequestContext session, Account account)
        {
            HttpRequestMessage msg = _ppdfMessageFactory.CreateAccountRequest(session, account);
            var response = await _httpClient.SendAsync(msg, HttpCompletionOption.ResponseHeadersRead);

            await ValidateHttpResponse(response, HttpStatusCode.Created);
            return response;
        }

        public async Task<HttpResponseMessage> UpdateAccount(RequestContext session, Account account)
        {
            HttpRequestMessage msg = _ppdfMessageFactory.UpdateAccountRequest(session, account);
            var response = await _httpClient.SendAsync(msg, HttpCompletionOption.ResponseHeadersRead);

            await ValidateHttpResponse(response, HttpStatusCode.OK);
            return response;
        }

        /// <summary>
        /// Builds its request with the same factory method as CreateAccount, so the two differ only
        /// in name. The StaffUser overload below uses a different endpoint.
        /// </summary>
        public async Task<HttpResponseMessage> CreateStaffUser(RequestContext session, Account account)
        {
            HttpRequestMessage msg = _ppdfMessageFactory.CreateAccountRequest(session, account);
            var response = await _httpClient.SendAsync(msg, HttpCompletionOption.ResponseHeadersRead);
            await ValidateHttpResponse(response, HttpStatusCode.Created);
            return response;
        }

        /// <summary>
        /// Posts the reader to the eip service with session headers and returns the deserialized
        /// reader.
        /// </summary>
        public async Task<Reader> CreateUser(RequestContext session, Reader reader)
        {
            
            return await _httpClient.PostForJson<Reader>(new Uri(_eipUri, "api/2.0/Reader"), reader, headers: CreateSessionHeaders(session));
        }

        public async Task<AccessPolicy> CreatePolicy(RequestContext session, AccessPolicy policy)
        {
            return await _httpClient.PostForJson<AccessPolicy>(new Uri(_eipUri, "api/2.0/AccessPolicy"), policy, headers: CreateSessionHeaders(session));
        }

        /// <summary>
        /// The returned OK is a constant; it means only that Put completed without throwing.
        /// </summary>
        public async Task<HttpStatusCode> SetGlobalSettings(RequestContext session, AccountSettings settings)
        {
            await _httpClient.Put(new Uri(_eipUri, "api/2.0/AccountSettings"), settings, headers: CreateSessionHeaders(session));
            return HttpStatusCode.OK;
        }

        public async Task<Policy> CreatePolicy(RequestContext session, Policy policy)
        {
            HttpRequestMessage msg = _ppdfMessageFactory.CreatePolicyRequest(session, policy);
            var response = await _httpClient.SendAsync(msg, HttpCompletionOption.ResponseHeadersRead);
            await ValidateHttpResponse(response, HttpStatusCode.Created);
            // ReadAsAsync comes from System.Net.Http.Formatting and deserializes through
            // media-type formatters instead of JsonConvert.
            return await response.Content.ReadAsAsync<Policy>();
        }

        public async Task<Folder> CreateFolder(RequestContext session, Folder folder)
        {
            HttpRequestMessage msg = _ppdfMessageFactory.CreateFolderRequest(session, folder);
            var response = await _httpClient.SendAsync(msg, HttpCompletionOption.ResponseHeadersRead);
            await ValidateHttpResponse(response, HttpStatusCode.Created);
            return await response.Content.ReadAsAsync<Folder>();
        }

        public async Task<Watermark> CreateWatermark(RequestContext session, Watermark watermark)
        {
            HttpRequestMessage msg = _ppdfMessageFactory.CreateWatermarkRequest(session, watermark);
            var response = await _httpClient.SendAsync(msg, HttpCompletionOption.ResponseHeadersRead);
            await ValidateHttpResponse(response, HttpStatusCode.Created);
            return await response.Content.ReadAsAsync<Watermark>();
        }

        /// <summary>
        /// Unlike the other delete calls, the status is not validated, so the caller must inspect
        /// the returned response.
        /// </summary>
        public async Task<HttpResponseMessage> DeleteWatermark(RequestContext session, Guid watermarkId)
        {
            HttpRequestMessage msg = _ppdfMessageFactory.CreateWatermarkDeleteRequest(session, watermarkId);
            var response = await _httpClient.SendAsync(msg, HttpCompletionOption.ResponseHeadersRead);
            return response;
        }

        /// <summary>
        /// The Created result is a constant; it is returned whenever Post completes without
        /// throwing.
        /// </summary>
        public async Task<HttpStatusCode> SetPermission(Permission permission, RequestContext session)
        {
            await _httpClient.Post(new Uri(_eipUri, "api/2.0/Permission"),permission, headers: CreateSessionHeaders(session));
            return HttpStatusCode.Created;
        }

        public async Task<Group> GetGroup(RequestContext session, string name)
        {
            // The group name is passed as a query argument rather than as part of the path.
            return await _httpClient.GetForJson<Group>(_eipUri.MakeRelative("/api/2.0/Group/Name", new[] { UrlArg("name", name) }), headers: CreateSessionHeaders(session));
        }

        public async Task<PagedContract<Form>> GetForms(RequestContext session)
        {
            return await SendAsync<PagedContract<Form>>(_ppdfMessageFactory.CreateFormRequest(session), HttpStatusCode.OK);
        }

        public async Task<HttpResponseMessage> DeleteAccount(RequestContext session, Guid accountId)
        {
            HttpRequestMessage msg = _ppdfMessageFactory.DeleteAccountRequest(session, accountId);
            var response = await _httpClient.SendAsync(msg, HttpCompletionOption.ResponseHeadersRead);
            await ValidateHttpResponse(response, HttpStatusCode.OK);
            return response;
        }

        public async Task<Group> CreateGroup(RequestContext session, Group group)
        {
            
            return await _httpClient.PostForJson<Group>(new Uri(_eipUri, "api/2.0/Group"), group, headers: CreateSessionHeaders(session));
        }

        /// <summary>
        /// Both tokens are sent as their string forms; a null session throws NullReferenceException
        /// here.
        /// </summary>
        private static List<KeyValuePair<string, string>> CreateSessionHeaders(RequestContext session)
        {
            return new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(KEY_API_ACCOUNT_TOKEN, session.AccountToken.ToString()),
                new KeyValuePair<string, string>(KEY_API_SESSION_TOKEN, session.SessionToken.ToString())
            };
        }

        public async Task<HttpStatusCode> AddGroupMembers(RequestContext session, string id, MembershipUpdate membershipUpdate)
        {
            // The group id is concatenated into the path as given, without escaping.
            await _httpClient.Put(new Uri(_eipUri, "api/2.0/Group/" + id + "/members"), membershipUpdate, headers: CreateSessionHeaders(session));
            return HttpStatusCode.OK;
        }

        public async Task<Version> CopyPDF(RequestContext session, CopyDocumentVersionRequest request)
        {
            return await SendAsync<Version>(_ppdfMessageFactory.CreateCopyRequest(session, request), HttpStatusCode.Created);
        }

        /// <summary>
        /// The report name is always sent, and id, documentId and reader are added only when
        /// non-empty. Enum.GetName returns null for a value the enum does not define.
        /// </summary>
        public Task ClearDocumentUsage(RequestContext session, ClearUsageReportRequest request)
        {
            List<KeyValuePair<string, string>> queryParams = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("report", Enum.GetName(typeof(ReportType), request.UsageReportType))
            };
            if (!string.IsNullOrEmpty(request.Id))
                queryParams.Add(new KeyValuePair<string, string>("id", request.Id));

            if (!string.IsNullOrEmpty(request.DocumentId))
                queryParams.Add(new KeyValuePair<string, string>("documentId", request.DocumentId));

            if (!string.IsNullOrEmpty(request.ReaderId))
                queryParams.Add(new KeyValuePair<string, string>("reader", request.ReaderId));

            return _httpClient.Delete(
                _eipUri.MakeRelative("/api/2.0/ReaderUsage",queryParams),
                headers: CreateSessionHeaders(session));
        }

        public Task<Version> FindByVersionIdHex(RequestContext session, string versionIdHex)
        {
            // The hex id is appended to the path as given.
            return _httpClient.GetForJson<Version>(
                _ppdfUri.MakeRelative("/api/2.0/Version/ByHex/" + versionIdHex),
                headers: CreateSessionHeaders(session));
        }

        public Task<AccountSettings> GetAccountSettings(RequestContext session)
        {
            return _httpClient.GetForJson<AccountSettings>(
                _eipUri.MakeRelative("/api/2.0/AccountSettings"),
                headers: CreateSessionHeaders(session));
        }

        public Task<AccountSettings> SetAccountSettings(RequestContext session, AccountSettings settings)
        {
            return _httpClient.PutForJson<AccountSettings>(
                _eipUri.MakeRelative("/api/2.0/AccountSettings"), settings,
                headers: CreateSessionHeaders(session));
        }

        public Task<List<Timezone>> GetTimeZones(RequestContext session)
        {
            return _httpClient.GetForJson<List<Timezone>>(
                _eipUri.MakeRelative("/api/2.0/TimeZone"),
                headers: CreateSessionHeaders(session));
        }

        public Task<List<Location>> GetAvailableLocations(RequestContext session)
        {
            return _httpClient.GetForJson<List<Location>>(
                _eipUri.MakeRelative("/api/2.0/AvailableLocations"),
                headers: CreateSessionHeaders(session));
        }

        public Task<Reader> FindReaderByUsername(RequestContext session, string username)
        {
            return _httpClient.GetForJson<Reader>(
                _eipUri.MakeRelative("/api/2.0/Reader/Username/", new[] { UrlArg("username", username) }),
                headers: CreateSessionHeaders(session));
        }

        public Task<Reader> FindReaderById(RequestContext session, string id)
        {
            return _httpClient.GetForJson<Reader>(
                _eipUri.MakeRelative("/api/2.0/Reader/", new[] { UrlArg("id", id) }),
                headers: CreateSessionHeaders(session));
        }

        public async Task<HttpResponseMessage> CreateUnique(RequestContext session, UniqueDoc document, Stream outputFile)
        {
            HttpRequestMessage msg = _ppdfMessageFactory.CreateCreateUniqueRequest(session, document);
            var response = await _httpClient.SendAsync(msg, HttpCompletionOption.ResponseHeadersRead);

            await ValidateHttpResponse(response, HttpStatusCode.OK);
            await response.Content.CopyToAsync(outputFile);
            return response;
        }

        /// <summary>
        /// The page must be non-null; Index 0 and Size 20 are sent as "0,20". A null sort falls
        /// back to "Name".
        /// </summary>
        public Task<Brisalia.Auth.Contracts.PagedContract<ReaderUsage>> GetReaderDocumentUsageReport(string readerId, ReportType type,
            Page page, string sort, RequestContext session)
        {
            Uri uri = _eipUri.MakeRelative("/api/2.0/ReaderUsage/", new[]
            {
                UrlArg("reader", readerId),
                UrlArg("page", page.Index + "," + page.Size),
                UrlArg("report", Enum.GetName(typeof(ReportType), type)),
                UrlArg("sort", sort??"Name")
            });

            return _httpClient.GetForJson<Brisalia.Auth.Contracts.PagedContract<ReaderUsage>>(
                uri,
                headers: CreateSessionHeaders(session));
        }

        public Task<Folder> GetFolderById(RequestContext session, Guid id)
        {
            return _httpClient.GetForJson<Folder>(
                _ppdfUri.MakeRelative("/api/2.0/Folder/", new[] { UrlArg("id", id.ToString()) }),
                headers: CreateSessionHeaders(session));
        }

        public Task<StaffUser> GetMyProfile(RequestContext session)
        {
            return _httpClient.GetForJson<StaffUser>(
                _ppdfUri.MakeRelative("/api/2.0/MyProfile"),
                headers: CreateSessionHeaders(session));
        }

        public Task<PortalSettings> GetPortalSettings(RequestContext session)
        {
            return _httpClient.GetForJson<PortalSettings>(
                _ppdfUri.MakeRelative("/api/2.0/PortalSettings"),
                headers: CreateSessionHeaders(session));
        }

        public Task<PortalSettings> SetPortalSettings(RequestContext session, PortalSettings portalSettings)
        {
            return _httpClient.PutForJson<PortalSettings>(
                _ppdfUri.MakeRelative("/api/2.0/PortalSettings"), portalSettings,
                headers: CreateSessionHeaders(session));
        }

        public Task<List<Role>> GetRoles(RequestContext session)
        {
            return _httpClient.GetForJson<List<Role>>(
                _ppdfUri.MakeRelative("/api/2.0/Role"),
                headers: CreateSessionHeaders(session));
        }

        public Task<HttpResponseMessage> CreateStaffUser(RequestContext session, StaffUser staffUser)
        {
            // Posts to the staffUser endpoint and deserializes the JSON body into an
            // HttpResponseMessage object rather than returning the actual response.
            return _httpClient.PostForJson<HttpResponseMessage>(
                _ppdfUri.MakeRelative("/api/2.0/staffUser"), staffUser,
                headers: CreateSessionHeaders(session));
        }

        public Task<HttpResponseMessage> DeleteStaffUser(RequestContext session, Guid staffUserId)
        {
            // The staff user id becomes the last path segment, and the JSON body is deserialized
            // into an HttpResponseMessage object.
            return _httpClient.DeleteForJson<HttpResponseMessage>(
                _ppdfUri.MakeRelative("/api/2.0/staffUser/"+ staffUserId),
                headers: CreateSessionHeaders(session));
        }

        public Task<HttpResponseMessage> GetStaffUser(RequestContext session, Guid staffUserId)
        {
            return _httpClient.GetForJson<HttpResponseMessage>(
                _ppdfUri.MakeRelative("/api/2.0/staffUser/" + staffUserId),
                headers: CreateSessionHeaders(session));
        }

        public Task<List<string>> GetTags(RequestContext session)
        {
            return _httpClient.GetForJson<List<string>>(
                _ppdfUri.MakeRelative("/api/2.0/tag/"),
                headers: CreateSessionHeaders(session));
        }

        public Task<Dictionary<ProcessingStep,ProcessInfo>> GetProgressInfo(RequestContext session, Guid id)
        {
            // Returns per-step progress keyed by processing step for the version id given as a
            // query argument.
            return _httpClient.GetForJson<Dictionary<ProcessingStep,ProcessInfo>>(
                _ppdfUri.MakeRelative("/api/2.0/version/GetProgressInfo/", new[] { UrlArg("id", id.ToString()) }),
                headers: CreateSessionHeaders(session));
        }

        /// <summary>
        /// Builds one name/value pair for the query argument lists passed to MakeRelative.
        /// </summary>
        private static KeyValuePair<string, string> UrlArg(string name, string value)
        {
            return new KeyValuePair<string, string>(name, value);
        }
    }
}
