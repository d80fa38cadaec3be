/*
 * Takes the current password and the new one entered twice; all three are required by validation.
 */
using System.ComponentModel.DataAnnotations;

namespace Brisalia.ppdf.Contracts
{
    public class ChangePasswordContext
    {
        [Required]
        public string OldPassword { get; set; }

        [Required]
        public string NewPassword { get; set; }

        [Required]
        public string NewPasswordRepeat { get; set; }
    }
}
