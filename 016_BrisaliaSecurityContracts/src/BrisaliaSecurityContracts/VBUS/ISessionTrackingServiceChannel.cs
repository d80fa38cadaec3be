using VBusPInvoke.Api;
using VBusPInvoke.Api.Attributes;

namespace Brisalia.Security.Contracts.VBUS
{
    [VBusPublishInterfaceAttribute]
    public interface ISessionTrackingServiceChannel
    {
        void PublishRequest(Brisalia.Security.Contracts.VBUS.SessionTrackingService.SessionRequest setting);
    }
}
