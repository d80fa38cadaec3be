/*
 * Marker for event data; MessagePack stores the union key (0 to 3) to pick the concrete type when
 * reading.
 */
using MessagePack;

namespace Brisalia.Auth.Contracts
{
    [Union(0, typeof(PageLeftEventData))]
    [Union(1, typeof(PageBeaconEventData))]
    [Union(2, typeof(VideoLeftEventData))]
    [Union(3, typeof(AudioLeftEventData))]
    public interface IAnalyticsEventData
    {
    }
}
