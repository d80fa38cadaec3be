/*
 * Declares one analytics request: deleting the cubes folder of a given account, with a bool
 * result.
 */
using System;
using System.Threading.Tasks;
using Brisalia.Commons.VBUS.Api;
using Brisalia.Commons.Api;

namespace Brisalia.Security.Contracts.VBUS.Api
{
    [VBusRequestInterface(IsSingleInstancePerCluster = true)]
    public interface IAnalyticsService
    {
        [Action((ushort)DeleteCubesFolderOperation.DeleteCubesFolder)]
        Task<bool> DeleteCubesFolder(Guid accountId);
    }
}
