using System.Threading.Tasks;
using VBusPInvoke.Api.Attributes;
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
