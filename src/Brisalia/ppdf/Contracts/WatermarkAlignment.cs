/*
 * Defines three alignment values, a type separate from the Injector enum, so converting needs a
 * cast.
 */
namespace Brisalia.ppdf.Contracts
{
    public enum WatermarkAlignment
    {
        Center = 0,
        Left = 1,
        Right = 2
    }
}
