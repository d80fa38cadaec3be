/*
 * Judges password strength by a minimum length of 8 and three character-class regex checks, all of
 * which must pass.
 */
using System.Text.RegularExpressions;

namespace Brisalia.Commons.Security
{
    public class StrongPasswordVerifier : IStrongPasswordVerifier
    {
        public bool IsPasswordStrong(string password)
        {
            // Null is rejected before the helpers run. For example, "Passw0rd" fails because it
            // has no special character, while "Passw0rd!" passes.
            if (password == null ||
                password.Length < 8 ||
                !ContainsSpecialCharacter(password) ||
                !ContainsUpperCharacter(password) ||
                !ContainsDigit(password))
            {
                return false;
            }
            return true;
        }

        public static bool ContainsSpecialCharacter(string password)
        {
            // Any character outside ASCII letters, digits and space counts as special, so a space
            // does not count but an accented letter does.
            Regex r = new Regex("^[a-zA-Z0-9 ]*$");

            if (r.IsMatch(password))
            {
                return false;
            }
            return true;
        }

        public static bool ContainsUpperCharacter(string password)
        {
            Regex r = new Regex("[A-Z]+");

            if (r.IsMatch(password))
            {
                return true;
            }
            return false;
        }

        public static bool ContainsDigit(string password)
        {
            Regex r = new Regex("[0-9]+");

            if (r.IsMatch(password))
            {
                return true;
            }
            return false;
        }

    }
}
