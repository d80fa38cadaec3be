/*
 * Describes a task that failed, with its id, type, numeric error code, last change and output
 * text, all required. It may also carry a download URL.
 */
using System.ComponentModel.DataAnnotations;

namespace Brisalia.ppdf.Contracts
{
    public class FailedTask
    {
        [Required]
        public string Id { get; set; }

        [Required]
        public string Type { get; set; }

        [Required]
        public int ErrorCode { get; set; }

        [Required]
        public string LastChange { get; set; }

        [Required]
        public string Output { get; set; }

        public string DownloadUrl { get; set; }
    }
}
