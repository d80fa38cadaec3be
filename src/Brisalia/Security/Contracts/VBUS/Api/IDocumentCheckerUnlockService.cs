/*
 * Declares one request that checks documents for a request context. It takes a
 * CheckDocumentsRequest and a cancellation token and returns a CheckDocumentsResponse.
 */
using System.Threading;
using System.Threading.Tasks;
using Brisalia.Commons.VBUS.Api;
using Brisalia.Commons.Api;
using Brisalia.Auth.Unlock.Contracts.Structures;

namespace Brisalia.Security.Contracts.VBUS.Api
{
    [VBusRequestInterface(IsPrefixable = true)]
    public interface IDocumentCheckerUnlockService
    {
        [Action((ushort)CheckDocumentsOperations.CheckDocuments)]
        Task<CheckDocumentsResponse> CheckDocuments(RequestContext context, CheckDocumentsRequest request, CancellationToken ct);
    }
}
