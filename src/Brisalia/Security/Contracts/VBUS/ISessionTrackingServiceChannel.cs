/*
 * Declares one published message that forwards a session-tracking SessionRequest, named by its
 * full namespace.
 */
using Brisalia.Commons.Api;
using Brisalia.Commons.VBUS.Api;

namespace Brisalia.Security.Contracts.VBUS
{
    [VBusPublishInterfaceAttribute]
    public interface ISessionTrackingServiceChannel
    {
        void PublishRequest(Brisalia.Security.Contracts.VBUS.SessionTrackingService.SessionRequest request);
    }
}
