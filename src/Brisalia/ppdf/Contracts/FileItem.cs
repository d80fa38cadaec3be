/*
 * Describes one entry in a file listing, which is either a file or a directory, with optional
 * timestamps and size.
 */
using System;

namespace Brisalia.ppdf.Contracts
{
    public class FileItem
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Path { get; set; }

        public bool IsDirectory { get; set; }

        public DateTime? CreatedDate { get; set; }

        public DateTime? ModifiedDate { get; set; }

        /// <summary>
        /// Null means no size was supplied for this entry.
        /// </summary>
        public long? Size { get; set; }
    }
}
