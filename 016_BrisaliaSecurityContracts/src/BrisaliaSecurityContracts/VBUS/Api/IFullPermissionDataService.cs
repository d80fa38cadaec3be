using System.Threading;
using System.Threading.Tasks;
using VBusPInvoke.Api.Attributes;
using Brisalia.Security.Contracts.VBUS.Api.FullPermissionDataObjects;

namespace Brisalia.Security.Contracts.VBUS.Api
{
    [VBusRequestInterface(IsPrefixable = true)]
    public interface IFullPermissionDataService
    {
        [Action((ushort)GetAllPermissionsForDocsAndFoldersOperation.GetAllPermissionsForDocsAndFolders)]
        Task<FullPermissionData> GetAllPermissionsForDocsAndFolders(FolderAndAccId request, CancellationToken ct);
    }
}
