namespace Brisalia.Commons.Security
{
    public static class RequestProperies
    {
        public const string AuthenticationTokenKey = "Brisalia_AuthenticationToken";
    }
}
