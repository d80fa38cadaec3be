/*
 * Grades screen capture protection as none, basic or advanced, from 0 to 2.
 */
namespace Brisalia.ppdf.Contracts
{
    public enum ScreenCaptureLevel
    {
        None = 0,
        Basic = 1,
        Advanced = 2
    }
}
