/*
 * Holds password, lockout and two-factor settings. The names and types match the corresponding
 * members of AccountSettings, but there are no MessagePack keys.
 */
using System;

namespace Brisalia.Auth.Contracts
{
    public class AuthSecuritySettings
    {
        public bool ForceNewUsersResetPassword { get; set; }
        public bool DeleteActivityWithUser { get; set; }
        public bool EnforceStrongPassword { get; set; }
        public int? ForceUserPwdResetDays { get; set; }
        public int? FailedUserLoginLockoutCount { get; set; }
        public int? PreventUsersReuseLastPasswordCount { get; set; }
        public bool User2faFirstLogin { get; set; }
        public Guid? TwoFaSmtpSettings { get; set; }
        public bool User2fa { get; set; }
        public bool PasswordsMandatory { get; set; }
    }
}
