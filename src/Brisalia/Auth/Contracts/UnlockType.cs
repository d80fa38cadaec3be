/*
 * Nine unlock and print modes with explicit values 0 to 8, so each member's number does not depend
 * on declaration order.
 */
namespace Brisalia.Auth.Contracts
{
    public enum UnlockType
    {
        PdfManulUnlock  = 0,
        PdfSsoLite      = 1,
        PdfTrueSso      = 2,
        WebManulUnlock  = 3,
        WebTrueSso      = 4,
        WebSso          = 5,
        WebCallback     = 6,
        Print           = 7,
        WebPrint        = 8
    }
}
