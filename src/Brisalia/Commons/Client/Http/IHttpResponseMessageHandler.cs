/*
 * Declares how a response is judged: a success test, parsing of the body into a typed value, and
 * turning a response into an Exception. The parse methods come both with and without a
 * CancellationToken.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Brisalia.Commons.Client.Http {
    public interface IHttpResponseMessageHandler {
        bool IsSuccess(HttpResponseMessage response);

        Task<T> ParseMessage<T>(HttpResponseMessage response, CancellationToken ct);

        Task<T> ParseMessage<T>(HttpResponseMessage response);

        Task<Exception> ParseExceptionFromMessage(HttpResponseMessage response, CancellationToken ct);

        Task<Exception> ParseExceptionFromMessage(HttpResponseMessage response);
    }
}
