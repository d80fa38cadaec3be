/*
 * Progress of a folder zip: the total number of versions, how many have been processed, the
 * status, and a list of errors.
 */
using System.Collections.Generic;

namespace Brisalia.ppdf.Contracts
{
    public class UniqueFolderZipStatusInfo
    {
        public List<string> ErrorList { get; set; }

        public int NumberOfVersions { get; set; }

        public int ProcessedVersions { get; set; }

        public UniqueGenerationStatus Status { get; set; }
    }
}
