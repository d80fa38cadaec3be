using System;
using System.Text.RegularExpressions;

namespace Brisalia.Commons.Validation
{
    public static class Validators
    {
        /// <summary>
        /// Regex timeoout: If a timeout occurs, this means that the regular expression is taking too long to match, 
        /// and this could be for one of several reasons.In general, it is caused by the regular expression attempting 
        /// to process a large input string, exceeding a regular expression quantifier(such as * or ?) or failing an 
        /// assertion repeatedly.When a timeout is exceeded, the runtime throws a RegexMatchTimeoutException exception.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsOnlyNumbers(string value)
        {
            // Null or empty counts as numbers only, so callers that need a value must check for it
            // separately.
            if (String.IsNullOrEmpty(value)) return true;

            try
            {
                // The * quantifier also matches an empty string, and the 250 ms timeout limits
                // time spent on long input.
                return Regex.IsMatch(value, "^[0-9]*$", RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
            }
            catch (RegexMatchTimeoutException)
            {
                // A timeout is reported as not numeric instead of propagating the exception.
                return false;
            }
            
        }

        public static bool IsValidEmail(string email)
        {
            return EmailFormatValidator.Validate(email);
        }
    }
}
