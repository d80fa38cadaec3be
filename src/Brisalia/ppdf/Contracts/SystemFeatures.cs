/*
 * MessagePack flag record that says whether uploads are disabled.
 */
using MessagePack;

namespace Brisalia.ppdf.Contracts
{
    [MessagePackObject]
    public class SystemFeatures
    {
        [Key(0)]
        public bool UploadsDisabled { get; set; }
    }
}
