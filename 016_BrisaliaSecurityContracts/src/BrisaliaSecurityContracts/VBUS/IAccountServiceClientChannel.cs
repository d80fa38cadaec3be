using AccountService.Contracts;
using AccountService.Contracts.Localization;
using System.Collections.Generic;
using VBusPInvoke.Api.Attributes;

namespace Brisalia.Security.Contracts.VBUS
{
    [VBusPublishInterfaceAttribute]
    public interface IAccountServiceClientChannel
    {
        void AccountSettingsChanged(List<AccountSetting> settings);
        void LocalizationChanged(LocalizationData localizationData);
    }
}
