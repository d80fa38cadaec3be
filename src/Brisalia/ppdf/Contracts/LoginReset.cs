/*
 * Reset request with a numeric token and the new password, entered twice.
 */
namespace Brisalia.ppdf.Contracts
{
    public class LoginReset
    {
        public long Token { get; set; }

        public string NewPassword { get; set; }

        public string NewPasswordRepeat { get; set; }
    }
}
