/*
 * Turns analytics-event responses from the viewer API into objects. The body is read as a string
 * and converted with Json.NET. Any target type other than DocumentAnalyticsEvents is refused.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Brisalia.Commons.Client.Http;
using Brisalia.WebViewer.Contracts;
using static Brisalia.Commons.Client.Http.Http;

namespace Brisalia.WebViewer.Client
{
  class EventDataMessageHandler : DefaultHttpResponseMessageHandler
  {
    public override async Task<T> ParseMessage<T>(HttpResponseMessage response)
    {
      // Any other T throws before the body is read, so this handler fits only the analytics call.
      if (typeof(DocumentAnalyticsEvents) != typeof(T))
        throw new ArgumentException("T must be DocumentAnalyticsEvents not " + typeof(T).Name);
      var body = await response.Content.ReadAsStringAsync();
      // With TypeNameHandling.Auto, type names inside the JSON pick the concrete types where they
      // differ from the declared ones.
      return JsonConvert.DeserializeObject<T>(body, new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.Auto});
    }
    /// <summary>
    /// The token is not passed on, so this read cannot be cancelled through ct.
    /// </summary>
    public override Task<T> ParseMessage<T>(HttpResponseMessage response, CancellationToken ct)
    {
      return this.ParseMessage<T>(response);
    }
  }
}
