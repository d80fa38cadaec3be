/*
 * Runs caller-supplied work against an HttpClient it provides, in async and sync forms, with or
 * without a result. Because it is IDisposable, whoever holds it must dispose it.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Brisalia.Commons.Client.Http {
    public interface IHttpSafeBackend : IDisposable {
        Task SafeHttpClientExecuteVoid(Func<HttpClient, Task> httpAsyncFunct);

        void SafeHttpClientExecuteVoidSync(Action<HttpClient> httpFunct);

        Task<T> SafeHttpClientExecute<T>(Func<HttpClient, Task<T>> httpAsyncFunct);

        T SafeHttpClientExecuteSync<T>(Func<HttpClient, T> httpFunct);
    }
}
