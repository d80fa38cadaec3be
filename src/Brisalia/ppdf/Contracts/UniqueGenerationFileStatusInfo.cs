/*
 * Status of generating one file, with an error string.
 */
using Newtonsoft.Json;

namespace Brisalia.ppdf.Contracts
{
    public class UniqueGenerationFileStatusInfo
    {
        public string Error { get; set; }

        public UniqueGenerationStatus Status { get; set; }
    }
}
