/*
 * Supplies IAppIdProvider with one app id set at construction; nothing in the class changes it
 * afterwards.
 */
namespace Brisalia.Commons.Security
{
    public class DefaultAppIdProvider : IAppIdProvider
    {
        public string AppId { get; private set; }

        public DefaultAppIdProvider(string appId)
        {
            AppId = appId;
        }
    }
}
