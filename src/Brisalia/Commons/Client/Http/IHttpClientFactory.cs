/*
 * Supplies HttpClient instances through a single factory method.
 */
using System.Net.Http;

namespace Brisalia.Commons.Client.Http {
    public interface IHttpClientFactory {
        HttpClient CreateHttpClient();
    }
}
