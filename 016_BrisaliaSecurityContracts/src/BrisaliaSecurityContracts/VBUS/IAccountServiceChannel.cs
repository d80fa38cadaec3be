using AccountService.Contracts;
using VBusPInvoke.Api;
using VBusPInvoke.Api.Attributes;
using Brisalia.Commons.SystemFeatures;

namespace Brisalia.Security.Contracts.VBUS
{
    [VBusPublishInterfaceAttribute]
    public interface IAccountServiceChannel 
    {
        void Changed(ChannelSuffix suffix, AccountSetting setting);
    }
}
