/*
 * Builds HttpRequestMessage objects for the Ppdf REST API under a fixed /api/2.0/ base, without
 * sending them. Most builders pass a method, a path under the base and an optional payload to
 * CreateRequestMessage, which JSON-encodes the payload for any verb other than GET or HEAD.
 * ApplyContextHeaders then adds the session and account token headers when a RequestContext is
 * given, and sets the Referrer when an EIP URI was configured. The two upload builders assemble
 * multipart bodies themselves. The only shared state is two read-only URIs set in the constructor,
 * so one instance can build many requests.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using Brisalia.ppdf.Contracts;
using Brisalia.Commons.Client.Http;
using System.Collections.Generic;
using Brisalia.WebViewer.Contracts;
using Watermark = Brisalia.ppdf.Contracts.Watermark;

namespace Brisalia.ppdf.Client
{
	/// <summary>
	/// This class handles creation of appropriately-configured HttpRequestMessage objects. Used by Ppdf.
	/// </summary>
	class PpdfMessageFactory
	{
		#region Private Fields

		/// <summary>
		/// Versioned API root that every endpoint path in this class is built from.
		/// </summary>
		private readonly Uri _ppdfBase;
		/// <summary>
		/// Optional; when null, no request gets a Referrer header.
		/// </summary>
		private readonly Uri _eipUri;
		private const string KEY_API_SESSION_TOKEN = "X-VITR-SESSION-TOKEN";
		private const string KEY_API_ACCOUNT_TOKEN = "X-VITR-ACCOUNT-TOKEN";

		#endregion Private Fields

		#region Public Constructors

		/// <summary>
		/// Once constructed, Factory does not attempt to maintain valid state credentials.
		/// </summary>
		public PpdfMessageFactory(Uri ppdfBase, Uri eipUri)
		{
			_ppdfBase = new Uri(ppdfBase, "/api/2.0/");
			_eipUri = eipUri;
		}

		#endregion Public Constructors

		#region Public Methods

		public HttpRequestMessage CreateLoginChallengeRequest(ChallengeContext challengeContext)
		{
			// Login steps pass a null context, so no token headers are added; the caller has no
			// tokens yet.
			return CreateRequestMessage(HttpMethod.Post, _ppdfBase.MakeRelative("login/challenge"), null, challengeContext);
		}

		public HttpRequestMessage CreateLoginResponseRequest(ResponseContext responseContext)
		{
			return CreateRequestMessage(HttpMethod.Post, _ppdfBase.MakeRelative("login/response"), null, responseContext);
		}

		public HttpRequestMessage CreateDirsRequest(RequestContext context, string dirName)
		{
			// The filter is a JSON object, e.g. dirName "Reports" gives {"Name":"Reports"}. A null
			// name still yields a non-empty filter, {"Name":null}.
			return CreateGetFoldersRequest(context, JsonConvert.SerializeObject(new { Name = dirName }));
		}

		public HttpRequestMessage CreateGetFoldersRequest(RequestContext context, string filter = "")
		{ 
			// Stays null when there is no filter, so an empty or null filter sends no filter
			// argument at all.
			Dictionary<string, string> args = null;

			if (!string.IsNullOrEmpty(filter)) { 
				args = new Dictionary<string, string>() {
					{"filter", filter}
				};
			}

			return CreateRequestMessage(HttpMethod.Get, _ppdfBase.MakeRelative("folder", args), context, null);
		}
		public HttpRequestMessage CreateFolderIdRequest(RequestContext context, string documentId)
		{ 
			Dictionary<string, string> args = new Dictionary<string, string>() {
				{"id", documentId}
			};

			return CreateRequestMessage(HttpMethod.Get, _ppdfBase.MakeRelative("doc", args), context, null);
		}
		public HttpRequestMessage CreateGetMostRecentVersionsRequest(RequestContext context, string filter = "", string page="")
		{
			// Unlike the folder request, the argument map is never null here; it is just empty
			// when both filter and page are empty.
			var args = new Dictionary<string, string>();

			if (!string.IsNullOrEmpty(filter))
				args["filter"] = filter;

			if (!string.IsNullOrEmpty(page))
				args["page"] = page;

			return CreateRequestMessage(HttpMethod.Get, _ppdfBase.MakeRelative("version/GetMostRecentVersion", args), context, null);
		}

		public HttpRequestMessage CreateGetPolicyRequest(RequestContext context, string name)
		{
			var filter = new { Name = name };

			// Create the message args
			var args = new Dictionary<string, string>() {
				{"filter", JsonConvert.SerializeObject(filter) }
			};

			return CreateRequestMessage(HttpMethod.Get, _ppdfBase.MakeRelative("policy", args), context, null);
		}

		public HttpRequestMessage CreateDirRequest(RequestContext context, Folder folder)
		{
			return CreateRequestMessage(HttpMethod.Post, _ppdfBase.MakeRelative("folder"), context, folder);
		}

		public HttpRequestMessage CreateGetPolicyRequest(RequestContext context)
		{
			return CreateRequestMessage(HttpMethod.Get, _ppdfBase.MakeRelative("policy"), context, null);
		}

		public HttpRequestMessage CreateUploadPDFRequest(RequestContext context, string filePath, DocumentForm document)
		{
			// The stream stays open inside the returned message; disposing the message disposes
			// the multipart content and, with it, this file stream.
			var fileStream = File.OpenRead(filePath);

			// The boundary is ten dashes plus a fresh GUID in N format (32 hex digits), so the
			// parts are delimited by a unique value.
			MultipartFormDataContent form =
				new MultipartFormDataContent(string.Format("----------{0:N}", Guid.NewGuid()));

			var fileContent = new StreamContent(fileStream);
			fileContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
			{
				FileName = Path.GetFileName(filePath),
				Name = "rawfile"
			};
			// The file part is named "rawfile" and the JSON metadata part below is named
			// "settings"; the two builders use the same part names.
			form.Add(fileContent, "rawfile");

			var reqContent = new StringContent(JsonConvert.SerializeObject(document));
			form.Add(reqContent, "settings");

			var msg = new HttpRequestMessage(HttpMethod.Post, _ppdfBase.MakeRelative("doc"));

			if (_eipUri != null)
			{
				msg.Headers.Referrer = _eipUri;
			}

			ApplyContextHeaders(context, msg);

			msg.Content = form;

			return msg;
		}

		public HttpRequestMessage CreateReuploadPDFRequest(RequestContext context, string filePath, DocumentDialogUpdate document, string documentId)
		{
			// Same multipart layout as CreateUploadPDFRequest; only the verb (PUT) and the
			// document id in the path differ.
			var fileStream = File.OpenRead(filePath);

			MultipartFormDataContent form =
				new MultipartFormDataContent(string.Format("----------{0:N}", Guid.NewGuid()));

			var fileContent = new StreamContent(fileStream);
			fileContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
			{
				FileName = Path.GetFileName(filePath),
				Name = "rawfile"
			};
			form.Add(fileContent, "rawfile");

			var reqContent = new StringContent(JsonConvert.SerializeObject(document));
			form.Add(reqContent, "settings");

			var msg = new HttpRequestMessage(HttpMethod.Put, _ppdfBase.MakeRelative("doc/" + documentId));

			if (_eipUri != null)
			{
				msg.Headers.Referrer = _eipUri;
			}

			ApplyContextHeaders(context, msg);

			msg.Content = form;

			return msg;
		}

		public HttpRequestMessage CreateReprocessRequest(RequestContext context, ReprocessContext reprocessInfo)
		{
			return CreateRequestMessage(HttpMethod.Post, _ppdfBase.MakeRelative("doc/reprocess"), context, reprocessInfo);
		}

		public HttpRequestMessage CreateDownloadPDFRequest(RequestContext context, string url)
		{
			// The URL must be absolute; a relative string makes the Uri constructor throw
			// UriFormatException. Context headers are still attached even though the URL may be
			// outside the API base.
			return CreateRequestMessage(HttpMethod.Get, new Uri(url), context);
		}

		public HttpRequestMessage CreateCreateUniqueRequest(RequestContext context, UniqueDoc doc)
		{
			return CreateRequestMessage(HttpMethod.Post, _ppdfBase.MakeRelative("Version/Unique"), context, doc);
		}

		public HttpRequestMessage CreateAccountRequest(RequestContext context, Account account)
		{
			return CreateRequestMessage(HttpMethod.Post, _ppdfBase.MakeRelative("Account"), context, account);
		}

		public HttpRequestMessage UpdateAccountRequest(RequestContext context, Account account)
		{
			// The account id is appended as a further path segment after Account, and the whole
			// account is also sent as the JSON body.
			return CreateRequestMessage(HttpMethod.Put, _ppdfBase.MakeRelative("Account").MakeRelative(account.Id), context, account);
		}

		public HttpRequestMessage DeleteAccountRequest(RequestContext context, Guid accountId)
		{
			// The id travels as a query string written into the path string. Because the payload
			// is null, the DELETE body is the JSON text null.
			return CreateRequestMessage(HttpMethod.Delete, _ppdfBase.MakeRelative("Account?id=" + accountId.ToString()), context);
		}

		public HttpRequestMessage CreatePolicyRequest(RequestContext context, Policy policy)
		{
			return CreateRequestMessage(HttpMethod.Post, _ppdfBase.MakeRelative("Policy"), context, policy);
		}

		public HttpRequestMessage CreateFolderRequest(RequestContext context, Folder folder)
		{
			return CreateRequestMessage(HttpMethod.Post, _ppdfBase.MakeRelative("Folder"), context, folder);
		}

		public HttpRequestMessage CreateWatermarkRequest(RequestContext context, Watermark w)
		{
			return CreateRequestMessage(HttpMethod.Post, _ppdfBase.MakeRelative("Watermark"), context, w);
		}

		public HttpRequestMessage CreateWatermarkDeleteRequest(RequestContext context, Guid watermarkId)
		{
			return CreateRequestMessage(HttpMethod.Delete, _ppdfBase.MakeRelative("Watermark/" + watermarkId.ToString()), context);
		}

		public HttpRequestMessage CreateReaderPermissionRequest(RequestContext context, OutlookPermissionRequest jsonObject)
		{
			return CreateRequestMessage(HttpMethod.Post, _ppdfBase.MakeRelative("outlookpermission"), context, jsonObject);

		}

		public HttpRequestMessage CreateDeleteDocumentRequest(RequestContext context, Guid documentId)
		{
			// Built by hand instead of through CreateRequestMessage, so this DELETE carries no
			// body, not even a JSON null.
			var msg = new HttpRequestMessage(HttpMethod.Delete, _ppdfBase.MakeRelative("doc/" + documentId.ToString())); 
			ApplyContextHeaders(context, msg);
			return msg;
		}

		public HttpRequestMessage CreateDeleteDocumentsRequest(RequestContext context, Guid[] documentIds)
		{
			// The ids travel as a JSON array in the body of a DELETE, e.g. two ids give
			// ["guid1","guid2"].
			return CreateRequestMessage(HttpMethod.Delete, _ppdfBase.MakeRelative("doc/BulkDelete"), context, documentIds);
		}

		#endregion Public Methods

		#region Private Methods

		private HttpRequestMessage CreateRequestMessage(HttpMethod method, Uri requestUri, RequestContext context, object jsonObject = null)
		{
			var msg = new HttpRequestMessage(method, requestUri);

			// Every non-GET, non-HEAD verb gets a JSON body. A null jsonObject serializes to the
			// literal text null rather than leaving the content empty.
			if (method != HttpMethod.Get && method != HttpMethod.Head)
				msg.Content = new StringContent(JsonConvert.SerializeObject(jsonObject), Encoding.UTF8, "application/json");

			ApplyContextHeaders(context, msg);
			return msg;
		}

		private void ApplyContextHeaders(RequestContext context, HttpRequestMessage msg)
		{
			// A null context skips both token headers; this is how the login requests go out
			// unauthenticated.
			if (context != null)
			{
				// Session and account tokens are sent as their string forms under these two custom
				// header names.
				msg.Headers.Add(KEY_API_SESSION_TOKEN, context.SessionToken.ToString());
				msg.Headers.Add(KEY_API_ACCOUNT_TOKEN, context.AccountToken.ToString());
			}

			if (_eipUri != null)
			{
				msg.Headers.Referrer = _eipUri;
			}
		}

		#endregion Private Methods

		internal HttpRequestMessage CreateFormRequest(RequestContext context)
		{
			// GET, so no body is attached even though the payload defaults to null.
			return CreateRequestMessage(HttpMethod.Get, _ppdfBase.MakeRelative("Form"), context);
		}

		internal HttpRequestMessage CreateCopyRequest(RequestContext context, CopyDocumentVersionRequest request)
		{
			// The copy request is posted as JSON to Version/Copy with the usual token and Referrer
			// headers.
			return CreateRequestMessage(HttpMethod.Post, _ppdfBase.MakeRelative("Version/Copy"), context, request);
		}
	}
}
