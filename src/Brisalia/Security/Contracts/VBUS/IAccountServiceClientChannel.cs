/*
 * Declares published notifications for clients: a list of changed account settings, and updated
 * localization data.
 */
using AccountService.Contracts;
using AccountService.Contracts.Localization;
using System.Collections.Generic;
using Brisalia.Commons.VBUS.Api;

namespace Brisalia.Security.Contracts.VBUS
{
    [VBusPublishInterfaceAttribute]
    public interface IAccountServiceClientChannel
    {
        void AccountSettingsChanged(List<AccountSetting> settings);
        void LocalizationChanged(LocalizationData localizationData);
    }
}
