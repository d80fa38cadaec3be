/*
 * Security settings for staff users: flags for strong passwords and two-factor login, plus
 * nullable limits for password age, lockout and reuse that can be left unset.
 */
namespace Brisalia.ppdf.Contracts
{
    public class PpdfSecuritySettings
    {
        public bool EnforceStrongStaffPassword { get; set; }

        public bool StaffUser2faFirstLogin { get; set; }

        public bool StaffUser2fa { get; set; }

        public int? ForceStaffPwdResetDays { get; set; }

        public int? FailedStaffLoginLockoutCount { get; set; }

        public int? PreventStaffUsersReuseLastPasswordCount { get; set; }
    }
}
