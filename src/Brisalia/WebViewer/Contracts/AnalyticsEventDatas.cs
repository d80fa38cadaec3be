/*
 * Payload types for analytics events, each implementing IAnalyticsEventData so that one can sit in
 * AnalyticsEvent.Data. Page events record page numbers against the document's total page count.
 * Video and audio events record the TimeRange spans that were played against the media's total
 * length.
 */
namespace Brisalia.WebViewer.Contracts
{
    using System;
    using System.Collections.Generic;

    public class PageLeftEventData : IAnalyticsEventData
    {
        public int Page;
        public DateTime VisitedAt;
        public int Duration;
        public int DestinationPage;

        public int TotalPageCount;
    }

    public class PageBeaconEventData : IAnalyticsEventData
    {
        public int Page;

        public int TotalPageCount;
    }

    public class VideoLeftEventData : IAnalyticsEventData
    {
        public DateTime VisitedAt;

        public IEnumerable<TimeRange> PlayedRanges;

        public double TotalLength;
    }

    public class AudioLeftEventData : IAnalyticsEventData
    {
        public DateTime VisitedAt;

        public IEnumerable<TimeRange> PlayedRanges;

        public double TotalLength;
    }

    public class TimeRange
    {
        public double Start { get; set; }

        public double End { get; set; }
    }
}
