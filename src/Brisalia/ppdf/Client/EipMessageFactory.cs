/*
 * Builds HTTP requests aimed at one fixed base URI, sending a form-submit context as a JSON body
 * in a POST.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using Brisalia.ppdf.Contracts;

namespace Brisalia.ppdf.Client
{
  public class EipMessageFactory
  {
    private readonly Uri _eipUrl;
    public EipMessageFactory(Uri eipUrl)
    {
      this._eipUrl = eipUrl;
    }

    public HttpRequestMessage UserUnlockRequest(FormSubmitContext context)
    {
      // An empty relative path resolves to the base URI itself.
      return CreateRequestMessage(HttpMethod.Post, new Uri(_eipUrl, ""), context);
    }

    /// <summary>
    /// Only non-GET, non-HEAD methods get a UTF-8 JSON body, and a null object serializes to the
    /// text null.
    /// </summary>
    static HttpRequestMessage CreateRequestMessage(HttpMethod method, Uri requestUri, object jsonObject = null)
    {
      var msg = new HttpRequestMessage(method, requestUri);
      if (method != HttpMethod.Get && method != HttpMethod.Head)
      {
        msg.Content = new StringContent(JsonConvert.SerializeObject(jsonObject), Encoding.UTF8, "application/json");
      }
      return msg;
    }
  }
}
