/*
 * Login outcome data: a success flag, a message, a support URL, the reader's name and id, a
 * password reset token and a two-factor flag.
 */
namespace Brisalia.Auth.Contracts.Portal
{
    public class ReaderPortalLoginResult
    {
        public bool Succeed { get; set; }

        public string Message { get; set; }

        public string SupportUrl { get; set; }

        public string ReaderName { get; set; }

        public string ReaderId { get; set; }

        public string PasswordResetToken { get; set; }

        public bool TwoFaNeeded { get; set; }
    }
}
