/*
 * Declares one request that returns all permissions for documents and folders. The folder and
 * account id arrive in a FolderAndAccId, and the call is cancellable.
 */
using System.Threading;
using System.Threading.Tasks;
using Brisalia.Commons.VBUS.Api;
using Brisalia.Commons.Api;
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
