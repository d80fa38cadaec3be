/*
 * Declares the unlock requests for four targets: a document, the portal, print metering and
 * downloads. Every action has the same shape: it takes a RequestContext, an UnlockRequest and a
 * cancellation token, and returns an UnlockResponse. Each action number comes from its own
 * UnlockOperations member.
 */
using System.Threading;
using System.Threading.Tasks;
using Brisalia.Commons.VBUS.Api;
using Brisalia.Commons.Api;
using Brisalia.Auth.Unlock.Contracts.Structures;

namespace Brisalia.Security.Contracts.VBUS.Api
{
    [VBusRequestInterface(IsPrefixable =true)]
    public interface IUnlockService
    {
        [Action((ushort)UnlockOperations.Document)]
        Task<UnlockResponse> UnlockDocument(RequestContext context, UnlockRequest request, CancellationToken cancellationToken);


        [Action((ushort)UnlockOperations.Portal)]
        Task<UnlockResponse> UnlockPortal(RequestContext context, UnlockRequest request, CancellationToken cancellationToken);

        [Action((ushort)UnlockOperations.Printmetering)]
        Task<UnlockResponse> UnlockPrintmetering(RequestContext context, UnlockRequest request, CancellationToken cancellationToken);

        [Action((ushort)UnlockOperations.Download)]
        Task<UnlockResponse> UnlockDownload(RequestContext context, UnlockRequest request, CancellationToken cancellationToken);

    }
}
