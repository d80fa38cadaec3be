/*
 * Holds one lazily created HttpClient shared by all callers and runs caller-supplied work on it,
 * up to ten attempts. When the innermost exception is a SocketException, the shared client is
 * replaced by a new one from HttpClientFactory, the old one is disposed, and the work is retried.
 * An innermost ObjectDisposedException, as a concurrent reconnect can cause, is also retried;
 * anything else is rethrown at once. The tenth failure reaches the caller. _mutex guards every
 * write to _client, while reads outside the lock work on a local copy.
 */
namespace Brisalia.Commons.Client.Http {
    using System;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Net.Sockets;

    public class DefaultHttpSafeBackend : IHttpSafeBackend, IDisposable {
        /// <summary>
        /// Replacing the factory affects only clients created afterwards, on first use, after a
        /// reconnect or after Dispose.
        /// </summary>
        public IHttpClientFactory HttpClientFactory { get; set; } = new DefaultHttpClientFactory();

        HttpClient _client;
        readonly object _mutex = new object();

        /// <summary>
        /// Double-checked creation: the unlocked read keeps the common path lock-free, and the
        /// second read inside the lock stops two threads that both saw null from creating two
        /// clients.
        /// </summary>
        protected HttpClient Client {
            get {
                HttpClient client = _client;
                if (client == null) {
                    lock (_mutex) {
                        client = _client;
                        if (client == null) {
                            client = _client = HttpClientFactory.CreateHttpClient();
                        }
                    }
                }
                return client;
            }
        }

        /// <summary>
        /// Receives the client the failed attempt used, not the current one, so only a client that
        /// actually failed is swapped out.
        /// </summary>
        void ForceReconnectHttpClient(HttpClient client) {
            // check the client that was send is the current one, else concurrent operations could lead to wrong dispose
            if (client == Client) {
                lock (_mutex) {
                    // check that no other thread already changed the client
                    if (client == _client) {
                        _client = HttpClientFactory.CreateHttpClient();
                    }
                }
                // later things can still fail because of concurrenct operations because they work on the disposed client.
                // for this they need to handle the exceptions
                client.Dispose();
            }
        }

        public async Task<T> SafeHttpClientExecute<T>(Func<HttpClient, Task<T>> httpAsyncFunct) {
            // tries is decremented in the loop test, so the body runs at most ten times. The first
            // attempt sees 9 and the tenth sees 0, so the tenth failure is rethrown.
            int tries = 10;
            Exception socketException = null;
            HttpClient client = null;

            while (tries-- > 0) {
                try {
                    // Kept in a local so that HandleException reconnects the exact client that
                    // failed, even if another thread has swapped it meanwhile.
                    client = Client;
                    // ConfigureAwait(false) resumes without the caller's synchronization context.
                    return await httpAsyncFunct(client).ConfigureAwait(false);
                }
                catch (Exception ex) {
                    bool rethrow;
                    socketException = HandleException(ex, client, out rethrow);
                    // the last try's error, socket or disposed client, goes to the caller
                    if (rethrow || tries == 0) {
                        // A bare throw keeps the original exception and its stack trace.
                        throw;
                    }
                }
            }

            if (socketException != null) {
                throw socketException;
            }

            return default(T);
        }

        /// <summary>
        /// Same retry rules as the async version, but on the calling thread, with no pause between
        /// attempts.
        /// </summary>
        public T SafeHttpClientExecuteSync<T>(Func<HttpClient, T> httpFunct) {
            int tries = 10;
            Exception socketException = null;
            HttpClient client = null;

            while (tries-- > 0) {
                try {
                    client = Client;
                    return httpFunct(client);
                }
                catch (Exception ex) {
                    bool rethrow;
                    socketException = HandleException(ex, client, out rethrow);
                    // the last try's error, socket or disposed client, goes to the caller
                    if (rethrow || tries == 0) {
                        throw;
                    }
                }
            }

            if (socketException != null) {
                throw socketException;
            }

            return default(T);
        }

        public async Task SafeHttpClientExecuteVoid(Func<HttpClient, Task> httpAsyncFunct) {
            int tries = 10;
            Exception socketException = null;
            HttpClient client = null;

            while (tries-- > 0) {
                try {
                    client = Client;
                    await httpAsyncFunct(client).ConfigureAwait(false);
                    return;
                }
                catch (Exception ex) {
                    bool rethrow;
                    socketException = HandleException(ex, client, out rethrow);
                    // the last try's error, socket or disposed client, goes to the caller
                    if (rethrow || tries == 0) {
                        throw;
                    }
                    // After a socket error the client has just been replaced, so the retry is
                    // immediate; a disposed-client error waits 500 ms first.
                    if (socketException == null)
                        await Task.Delay(500).ConfigureAwait(false);
                }
            }

            if (socketException != null) {
                throw socketException;
            }
        }

        public void SafeHttpClientExecuteVoidSync(Action<HttpClient> httpFunct) {
            int tries = 10;
            Exception socketException = null;
            HttpClient client = null;

            while (tries-- > 0) {
                try {
                    client = Client;
                    httpFunct(client);
                    return;
                }
                catch (Exception ex) {
                    bool rethrow;
                    socketException = HandleException(ex, client, out rethrow);
                    // the last try's error, socket or disposed client, goes to the caller
                    if (rethrow || tries == 0) {
                        throw;
                    }
                    if (socketException == null)
                        System.Threading.Thread.Sleep(500);
                }
            }

            if (socketException != null) {
                throw socketException;
            }
        }

        /// <summary>
        /// Returns the exception only when it is socket-related, after reconnecting. A
        /// disposed-client error returns null with rethrow false, and any other error sets rethrow.
        /// </summary>
        Exception HandleException(Exception ex, HttpClient client, out bool rethrow) {
            rethrow = false;
            Exception socketException = null;
            if (IsSocketException(ex)) {
                socketException = ex;
                ForceReconnectHttpClient(client);
            }
            else if (!IsDisposedException(ex)) {
                rethrow = true;
            }
            return socketException;
        }

        /// <summary>
        /// Follows InnerException to the innermost exception and tests only that one. An
        /// HttpRequestException wrapping an IOException wrapping a SocketException counts, but a
        /// SocketException that itself has an inner exception does not.
        /// </summary>
        bool IsSocketException(Exception ex) {
            if (ex.InnerException != null)
                return IsSocketException(ex.InnerException);

            return ex is SocketException;
        }


        /// <summary>
        /// Applies the same innermost-only test to ObjectDisposedException.
        /// </summary>
        bool IsDisposedException(Exception ex) {
            if (ex.InnerException != null)
                return IsDisposedException(ex.InnerException);

            return ex is ObjectDisposedException;
        }

        /// <summary>
        /// Runs under the lock so it cannot interleave with a reconnect. Because _client is reset
        /// to null, a later access through Client creates a new client.
        /// </summary>
        public void Dispose() {
            lock (_mutex) {
                if (_client != null) {
                    _client.Dispose();
                    _client = null;
                }
            }
        }
    }
}
