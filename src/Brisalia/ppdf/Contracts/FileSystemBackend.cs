/*
 * FileSystemBackendDescription wraps a list of FileSystemBackend entries, and each entry gives an
 * id, a display name and whether it is paired.
 */
using System.Collections.Generic;

namespace Brisalia.ppdf.Contracts
{
    public class FileSystemBackend
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public bool IsPaired { get; set; }
    }

    public class FileSystemBackendDescription
    {
        public List<FileSystemBackend> Backends { get; set; }
    }
}
