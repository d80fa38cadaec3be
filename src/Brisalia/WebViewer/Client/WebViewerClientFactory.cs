/*
 * Factory that builds REST clients for the given URI and key.
 */
using System;

namespace Brisalia.WebViewer.Client
{
  public class WebViewerClientFactory : IWebViewerClientFactory
  {
    public IWebViewerClient Create(Uri uri, string apiKey)
    {
      return new RestWebViewerClient(uri, apiKey);
    }
  }
}
