/*
 * Builds upload results. When the caller asks for UploadedDocumentInfo, the body is parsed as a
 * Document, and its Alias is joined with the reply's Location header. Any other type goes to the
 * default parsing. Both overloads share this logic.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Brisalia.Commons.Client.Http;
using Brisalia.WebViewer.Contracts;

namespace Brisalia.WebViewer.Client
{
  class UploadMessageHandler : DefaultHttpResponseMessageHandler
  {
    public override async Task<T> ParseMessage<T>(HttpResponseMessage response)
    {
      if (typeof(T) == typeof(UploadedDocumentInfo))
      {
        var doc = await base.ParseMessage<Document>(response);
        return GetUploadedInfo<T>(response, doc);
      }

      return await base.ParseMessage<T>(response);
    }

    public override async Task<T> ParseMessage<T>(HttpResponseMessage response, CancellationToken ct)
    {
      if (typeof(T) == typeof(UploadedDocumentInfo))
      {
        var doc = await base.ParseMessage<Document>(response, ct);
        return GetUploadedInfo<T>(response, doc);
      }

      return await base.ParseMessage<T>(response, ct);
    }

    /// <summary>
    /// Only reached when T is UploadedDocumentInfo, so the cast through object succeeds. WebLink
    /// stays null if the reply has no Location header.
    /// </summary>
    private static T GetUploadedInfo<T>(HttpResponseMessage response, Document doc)
    {
      UploadedDocumentInfo uploadDocumentInfo = new UploadedDocumentInfo { Alias = doc.Alias };
      if (response.Headers.Location != null)
        uploadDocumentInfo.WebLink = response.Headers.Location;

      return (T)(object)uploadDocumentInfo;
    }
  }
}
