namespace Brisalia.WebViewer.Contracts
{
    /// <summary>
    /// Marker of the data an analytics event carries (sent as JSON with its $type).
    /// </summary>
    public interface IAnalyticsEventData
    {
    }
}
