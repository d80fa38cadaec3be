/*
 * Carries a yes-or-no decision on the approval request with the given id.
 */
using System.ComponentModel.DataAnnotations;

namespace Brisalia.ppdf.Contracts
{
    public class ApprovalRequestStatusChange
    {
        [Required]
        public int Id { get; set; }

        [Required]
        public bool IsApproved { get; set; }
    }
}
