/*
 * Implements the viewer client over REST. Every request targets a path relative to the base URI
 * and carries the API key header. All document writes share one multipart path, where the
 * document's alias picks both the URI and the verb. The upload handler then turns each reply into
 * an UploadedDocumentInfo.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Brisalia.Commons.Client.Http;
using Brisalia.WebViewer.Contracts;

namespace Brisalia.WebViewer.Client
{
  public class RestWebViewerClient : IWebViewerClient
  {
    private readonly Uri _apiUri;
    /// <summary>
    /// Built once in the constructor and sent as extra headers on every call, sync or async.
    /// </summary>
    private readonly IEnumerable<KeyValuePair<string, string>> _apiHeaders;
    public RestWebViewerClient(Uri uri, string apiKey)
    {
      _apiUri = uri;
      _apiHeaders = new Dictionary<string, string>
      {
        ["X-VITR-API-KEY"] = apiKey
      };
    }

    public Task DeleteAccount(string externalAccountKey)
    {
      // The key is escaped, so a key such as "a/b" stays one segment: "Account/a%2Fb".
      var uri = _apiUri.MakeRelative("Account/" + Uri.EscapeDataString(externalAccountKey));
      return Http.Delete(uri, headers: _apiHeaders);
    }

    public void DeleteAccountSync(string externalAccountKey)
    {
      var uri = _apiUri.MakeRelative("Account/" + Uri.EscapeDataString(externalAccountKey));
      Http.DeleteSync(uri, headers: _apiHeaders);
    }


    public Task DeleteDocument(string externalAccountKey, string externalKey)
    {
      // Both keys go into the query, named after the parameters: externalAccountKey and
      // externalKey.
      var uri = _apiUri
        .MakeRelative("Document", new Dictionary<string, string>() { [nameof(externalAccountKey)] = externalAccountKey, [nameof(externalKey)] = externalKey });
      return Http.Delete(uri, headers: _apiHeaders);
    }

    public Task ChangePassword(DocumentPasswordChange data)
    {
      var uri = _apiUri
        .MakeRelative("Document/ChangePassword");
      return Http.Post(uri, data, headers: _apiHeaders);
    }

    public async Task UpdateDocumentInfo(Document document)
    {
      // No stream is given, so only the settings part is sent and the field name is never used.
      await this.UploadDocumentStream(SelectMethod(document), MakeDocumentUri("Document", document),
        null,
        document, null);
    }

    public async Task<UploadedDocumentInfo> UploadDocument(Document document, Stream fileContent)
    {
      return await this.UploadDocumentStream(SelectMethod(document), MakeDocumentUri("Document", document), fileContent,
        document, "rawfile");
    }

    public async Task<UploadedDocumentInfo> UploadProtectedPackage(Document document, Stream fileContent)
    {
      return await this.UploadDocumentStream(SelectMethod(document), MakeDocumentUri("ProtectedDocument", document),
        fileContent, document, "packagefile");
    }

    public DocumentAnalyticsEvents GetAnalyticsEventsSync(int? limit)
    {
      var qsKeys = new Dictionary<string, string>();
      // A null limit leaves the query empty, so no limit is sent.
      if (limit.HasValue)
        qsKeys["limit"] = limit.Value.ToString();
      var uri = this._apiUri.MakeRelative("AnalyticsEvents", qsKeys);


      return Http.GetForJsonSync<DocumentAnalyticsEvents>(uri,
        new EventDataMessageHandler(), _apiHeaders);
    }

    private async Task<UploadedDocumentInfo> UploadDocumentStream(HttpMethod method, Uri uri,
      Stream fileContent,
      Document document, string fileFieldName)
    {
      Dictionary<string, object> multipartData = new Dictionary<string, object>();
      multipartData["settings"] = document;
      // A null stream leaves the form with only the "settings" part.
      if (fileContent != null)
      {
        multipartData[fileFieldName] = fileContent;
      }

      return await Http.SendMultipartMessage<UploadedDocumentInfo>(method, uri,
        multipartData,
        new UploadMessageHandler(),
        _apiHeaders);
    }

    private Uri MakeDocumentUri(string controller, Document doc)
    {
      // For example, alias "" gives "Document" and alias "x y" gives "Document/x%20y".
      return string.IsNullOrEmpty(doc.Alias)
        ? this._apiUri.MakeRelative(controller)
        : this._apiUri.MakeRelative(controller + "/" + Uri.EscapeDataString(doc.Alias));
    }

    private HttpMethod SelectMethod(Document doc)
    {
      // creates new document
      var method = HttpMethod.Post;
      // Same test as MakeDocumentUri, so an aliased document is always PUT to its aliased path,
      // and one without an alias is POSTed to the bare controller.
      if (!string.IsNullOrEmpty(doc.Alias))
      {
        // updates data of existing document
        method = HttpMethod.Put;
      }

      return method;
    }
  }
}
