/*
 * One pending approval: its type, the requesting staff user, the account, creation time, and the
 * request data as a string.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Brisalia.ppdf.Contracts
{
    public class ApprovalRequest
    {
        [Required]
        public int Id { get; set; }

        [Required]
        public string Type { get; set; }

        [Required]
        public Account Account { get; set; }

        [Required]
        public StaffUser RequestedBy { get; set; }

        public DateTime CreatedDate { get; set; }

        public string Data { get; set; }
    }
}
