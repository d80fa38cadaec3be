/*
 * Defines one viewer value coded 2, so an unset field's default of 0 names no member.
 */
namespace Brisalia.ppdf.Contracts
{
    public enum WebViewerType
    {
        BrisaliaCustom = 2
    }
}
