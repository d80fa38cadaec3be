/*
 * Creates HttpClients whose Timeout is TimeOut, five seconds by default; a change affects only
 * clients created afterwards.
 */
namespace Brisalia.Commons.Client.Http {
    using System;
    using System.Net.Http;

    public class DefaultHttpClientFactory : IHttpClientFactory {
        public TimeSpan TimeOut { get; set; } = TimeSpan.FromSeconds(5);

        public virtual HttpClient CreateHttpClient() {
            return new HttpClient() {
                Timeout = TimeOut
            };
        }
    }
}
