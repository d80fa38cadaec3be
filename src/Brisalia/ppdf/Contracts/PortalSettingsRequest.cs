/*
 * Request that identifies an account and a reader by their external keys, for portal settings.
 */
using Brisalia.Commons.Web.Rest;

namespace Brisalia.ppdf.Contracts
{
    public class PortalSettingsRequest
    {
        public string ExternalAccountKey { get; set; }
        public string ExternalReaderKey { get; set; }
    }
}
