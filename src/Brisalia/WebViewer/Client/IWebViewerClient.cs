/*
 * Declares what a viewer API client can do: delete accounts and documents, upload or update
 * documents, change passwords and fetch analytics events. A factory builds each client from a base
 * URI and an API key.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Brisalia.WebViewer.Contracts;

namespace Brisalia.WebViewer.Client
{
  public interface IWebViewerClient
  {
    Task DeleteAccount(string externalAccountKey);
    void DeleteAccountSync(string externalAccountKey);
    DocumentAnalyticsEvents GetAnalyticsEventsSync(int? limit);
    Task DeleteDocument(string externalAccountKey, string externalKey);
    Task UpdateDocumentInfo(Document document);
    Task<UploadedDocumentInfo> UploadDocument(Document document, Stream stream);

    Task<UploadedDocumentInfo> UploadProtectedPackage(Document document, Stream stream);

    Task ChangePassword(DocumentPasswordChange data);
  }

  public interface IWebViewerClientFactory
  {
    IWebViewerClient Create(Uri uri, string apiKey);
  }
}
