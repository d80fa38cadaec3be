/*
 * Declares a published notification of changed system features, marked sticky.
 */
using Brisalia.Commons.VBUS.Api;
using Brisalia.ppdf.Contracts;

namespace Brisalia.Security.Contracts.VBUS
{
    [VBusPublishInterfaceAttribute]
    public interface ISystemFeaturesChannel
    {
        [VBusStickyAttribute]
        void Changed(SystemFeatures systemFeatures);
    }
}
