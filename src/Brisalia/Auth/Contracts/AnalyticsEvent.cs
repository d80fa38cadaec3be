/*
 * Describes one analytics event: document context, account, reader, client IP, time, tracking id,
 * event name, payload, linked activity id, computer id and request metadata. MessagePack
 * serializes it by keys 0 to 11.
 */
using MessagePack;
using System;
using Brisalia.WebViewer.Contracts;

namespace Brisalia.Auth.Contracts
{
    [MessagePackObject]
    public class AnalyticsEvent
    {
        /// <summary>
        /// DocumentContext is a public field rather than a property. MessagePack still serializes
        /// it under its key.
        /// </summary>
        [Key(0)]
        public AnalyticsDocumentContext DocumentContext;

        [Key(1)]
        public Guid AccountKey { get; set; }

        [Key(2)]
        public string ReaderKey { get; set; }

        [Key(3)]
        public string ReaderName { get; set; }

        [Key(4)]
        public string ClientIpAddress { get; set; }

        [Key(5)]
        public DateTime Time { get; set; }

        [Key(6)]
        public Guid TrackId { get; set; }

        [Key(7)]
        public string EventName { get; set; }

        /// <summary>
        /// Data holds any IAnalyticsEventData implementation, such as the page and media payload
        /// classes.
        /// </summary>
        [Key(8)]
        public IAnalyticsEventData Data { get; set; }

        [Key(9)]
        public long ActivityId { get; set; }

        [Key(10)]
        public Guid ComputerId { get; set; }

        [Key(11)]
        public Brisalia.WebViewer.Contracts.RequestMetadata RequestMetadata { get; set; }
    }
}
