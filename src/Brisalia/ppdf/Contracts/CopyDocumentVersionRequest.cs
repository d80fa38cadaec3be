using System;
using System.ComponentModel.DataAnnotations;

namespace Brisalia.ppdf.Contracts
{
    /// <summary>
    /// Only VersionId is required. Destination, policy and file name may be null, and AsyncAPI
    /// defaults to false.
    /// </summary>
    public class CopyDocumentVersionRequest
    {
        /// <summary>
        /// Version to be copied
        /// </summary>
        [Required]
        public Guid VersionId { get; set; }
        /// <summary>
        /// Destination folder
        /// </summary>
        public Guid? DestinationFolderId { get; set; }
        /// <summary>
        /// New policy to be applied
        /// </summary>
        public Guid? PolicyId { get; set; }

        public string FileName { get; set; }

        /// <summary>
        /// True -- Use asynchronous API
        /// </summary>
        public bool AsyncAPI { get; set; }
    }
}
