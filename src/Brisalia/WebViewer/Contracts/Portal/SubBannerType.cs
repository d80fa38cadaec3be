/*
 * Picks a text or logo sub-banner; SubBannerText is the default zero value.
 */
namespace Brisalia.WebViewer.Contracts.Portal
{
    public enum SubBannerType
    {
        SubBannerText,
        SubBannerLogo
    }
}
