/*
 * Exposes a single shared read-only string, TOKEN_HEADER_NAME, which is set when the type is
 * initialized.
 */
namespace Brisalia.WebViewer.Contracts
{
    public static class ApiHeaders
    {
       public static readonly string TOKEN_HEADER_NAME = "X-VITR-WV-API";
    }
}
