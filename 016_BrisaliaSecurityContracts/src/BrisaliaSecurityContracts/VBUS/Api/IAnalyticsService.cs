using System;
using System.Threading.Tasks;
using VBusPInvoke.Api.Attributes;

namespace Brisalia.Security.Contracts.VBUS.Api
{
    [VBusRequestInterface(IsSingleInstancePerCluster = true)]
    public interface IAnalyticsService
    {
        [Action((ushort)DeleteCubesFolderOperation.DeleteCubesFolder)]
        Task<bool> DeleteCubesFolder(Guid accountId);
    }
}
