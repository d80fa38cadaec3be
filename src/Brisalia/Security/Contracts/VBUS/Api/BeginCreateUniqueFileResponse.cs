/*
 * MessagePack response for starting a unique file's creation, carrying a download status link on
 * success or an error string, each under a fixed integer key.
 */
using MessagePack;
using Brisalia.ppdf.Contracts;
using Brisalia.Security.Contracts.VBUS.Api.FullPermissionDataObjects;

namespace Brisalia.Security.Contracts.VBUS.Api
{
    [MessagePackObject]
    public class BeginCreateUniqueFileResponse
    {
        [Key(0)]
        public DownloadStatusLink SuccessResponse { get; set; }
        [Key(1)]
        public string ErrorResponse { get; set; }

    }
}
