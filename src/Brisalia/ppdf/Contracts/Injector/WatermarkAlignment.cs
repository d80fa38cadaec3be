/*
 * Defines three alignment values whose names and codes match
 * Brisalia.ppdf.Contracts.WatermarkAlignment.
 */
namespace Brisalia.ppdf.Contracts.Injector
{
    public enum WatermarkAlignment
    {
        Center = 0,
        Left = 1,
        Right = 2
    }
}
