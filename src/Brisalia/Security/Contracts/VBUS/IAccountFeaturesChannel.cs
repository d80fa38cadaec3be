/*
 * Declares a published notification that a feature of the given account has changed.
 */
using System;
using Brisalia.Commons.VBUS.Api;
using Brisalia.ppdf.Contracts;

namespace Brisalia.Security.Contracts.VBUS
{
    [VBusPublishInterfaceAttribute]
    public interface IAccountFeaturesChannel
    {
        void Changed(Guid accountId, AccountFeature accountFeature);
    }
}
