/*
 * Declares the account request contract over VBus. Callers fetch the account settings list and the
 * localization data, and can force reloads of the localization cache and the accounts cache. Each
 * reload returns a string result.
 */
using AccountService.Contracts;
using AccountService.Contracts.Localization;
using System.Collections.Generic;
using System.Threading.Tasks;
using Brisalia.Commons.VBUS.Api;
using Brisalia.Commons.Api;

namespace Brisalia.Security.Contracts.VBUS.Api
{
    [VBusRequestInterface(IsSingleInstancePerCluster = true, IsPrefixable = true)]
    public interface IAccountService
    {
        [Action((ushort)GetAccountSettingsOperations.GetAccountSettings)]
        Task<List<AccountSetting>> GetAccountSettings();

        [Action((ushort)GetLocalizationDataOperations.GetLocalizationData)]
        Task<LocalizationData> GetLocalizationData();


        [Action((ushort)ForceReloadLocalizationCacheOperation.ForceReloadLocalizationCache)]
        Task<string> ForceReloadLocalizationCache();


        [Action((ushort)ForceReloadAccountsCacheOperation.ForceReloadAccountsCache)]
        Task<string> ForceReloadAccountsCache();
    }
}
