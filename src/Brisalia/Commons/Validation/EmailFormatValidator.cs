using System;
using System.Text.RegularExpressions;

namespace Brisalia.Commons.Validation
{
    public static class EmailFormatValidator
    {
        public static bool Validate(string email)
        {
            // Null or empty is invalid.
            if (String.IsNullOrEmpty(email)) return false;

            try
            {
                // Requires a single '@', no whitespace, and a dot in the domain followed by a
                // non-empty last label. A match running over 250 ms counts as invalid.
                return Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s.]+$", RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
            }
            catch (RegexMatchTimeoutException)
            {
                return false;
            }
        }
    }
}
