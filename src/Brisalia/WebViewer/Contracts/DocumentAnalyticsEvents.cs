/*
 * A list of AnalyticsEvent records returned together with a HasMore flag.
 */
namespace Brisalia.WebViewer.Contracts
{
    using System.Collections.Generic;

    public class DocumentAnalyticsEvents
    {
        public List<AnalyticsEvent> Events;
        public bool HasMore;
    }
}
