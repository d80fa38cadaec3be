/*
 * Reports the conversion state of a document, keyed by its alias and by the external document and
 * account keys, with a list of free-text messages.
 */
namespace Brisalia.WebViewer.Contracts
{
    using System;
    using System.Collections.Generic;

    public class DocumentConversionStatus
    {
        public string DocAlias
        {
            get; set;
        }

        public string DocExternalKey
        {
            get; set;
        }

        public string AccountExternalKey
        {
            get; set;
        }

        public DocConversionStatusType Status
        {
            get; set;
        }

        public Guid StatusChangeId
        {
            get; set;
        }

        public List<string> Messages
        {
            get; set;
        }
    }

    /// <summary>
    /// The members have no explicit values, so Queued is 0 and is the default: a status that is
    /// never assigned reads Queued, not None.
    /// </summary>
    public enum DocConversionStatusType
    {
        Queued,
        InProgerss,
        Converted,
        Error,
        TimedOut,
        Canceled,
        None,
    }
}
