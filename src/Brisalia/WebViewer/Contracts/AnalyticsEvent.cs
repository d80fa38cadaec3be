/*
 * A single recorded viewer event: the document, account and reader keys, when it happened, the
 * client address and computer, and the event name. Event-specific details sit behind the
 * IAnalyticsEventData interface in Data.
 */
namespace Brisalia.WebViewer.Contracts
{
    using System;

    public class AnalyticsEvent
    {
        public string DocumentKey;
        public string AccountKey;
        public string ReaderKey;
        public DateTime Time;
        public Guid TrackId;
        public string ClientIpAddress;
        public string EventName;
        public IAnalyticsEventData Data;
        public Guid ComputerId;
    }
}
