/*
 * Names how protected download is offered; NotAllowed is 0, the default.
 */
namespace Brisalia.ppdf.Contracts
{
    public enum ProtectedDownload
    {
        NotAllowed,
        Regular,
        SSO,
        Custom
    }
}
