/*
 * Declares a published notification of a changed account setting, sent together with a
 * ChannelSuffix value.
 */
using AccountService.Contracts;
using Brisalia.Commons.Api;
using Brisalia.Commons.VBUS.Api;

namespace Brisalia.Security.Contracts.VBUS
{
    [VBusPublishInterfaceAttribute]
    public interface IAccountServiceChannel 
    {
        void Changed(ChannelSuffix suffix, AccountSetting setting);
    }
}
