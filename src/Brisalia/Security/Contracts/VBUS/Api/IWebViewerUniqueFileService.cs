/*
 * Declares one request that begins creating a unique web-viewer file from request metadata and a
 * WebViewerUniqueFileRequest. It is the only request interface here explicitly marked not
 * prefixable.
 */
using System.Threading.Tasks;
using Brisalia.Commons.VBUS.Api;
using Brisalia.Commons.Api;
using Brisalia.WebViewer.Contracts;

namespace Brisalia.Security.Contracts.VBUS.Api
{
    [VBusRequestInterface(IsPrefixable = false)]
    public interface IWebViewerUniqueFileService
    {
        [Action((ushort)BeginCreateUniqueFileOperations.BeginCreateUniqueFile)]
        Task<BeginCreateUniqueFileResponse> BeginCreateUniqueFile(RequestMetadata requestMetadata, WebViewerUniqueFileRequest request);
    }
}
