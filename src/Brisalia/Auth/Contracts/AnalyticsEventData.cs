/*
 * Defines payload types for analytics events: page left, page beacon and media left. The video and
 * audio variants add nothing to the shared media fields and differ only by type. All are
 * MessagePack objects keyed on public fields.
 */
using System;
using MessagePack;
using System.Collections.Generic;

namespace Brisalia.Auth.Contracts
{
    [MessagePackObject]
    public class PageLeftEventData : IAnalyticsEventData
    {
        [Key(0)]
        public Int32 Page;

        [Key(1)]
        public DateTime VisitedAt;

        [Key(2)]
        public Int32 Duration;

        [Key(3)]
        public Int32 DestinationPage;

        [Key(4)]
        public Int32 TotalPageCount;
    }

    [MessagePackObject]
    public class PageBeaconEventData: IAnalyticsEventData
    {
        [Key(0)]
        public Int32 Page;

        [Key(1)]
        public Int32 TotalPageCount;
    }

    /// <summary>
    /// This class is abstract, so only the video or audio subclass can be created. It stores the
    /// visit time, the played spans as TimeRange pairs, and the total length.
    /// </summary>
    [MessagePackObject]
    public abstract class MediaLeftEventData : IAnalyticsEventData
    {
        [Key(0)]
        public DateTime VisitedAt;

        [Key(1)]
        public IEnumerable<TimeRange> PlayedRanges;

        [Key(2)]
        public double TotalLength;
    }

    [MessagePackObject]
    public class VideoLeftEventData : MediaLeftEventData
    {
    }

    [MessagePackObject]
    public class AudioLeftEventData : MediaLeftEventData
    {
    }

    [MessagePackObject]
    public class TimeRange
    {
        [Key(0)]
        public double Start { get; set; }

        [Key(1)]
        public double End { get; set; }
    }
}
