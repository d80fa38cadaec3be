/*
 * Defines a library exception base over System.Security.SecurityException, with forbidden and
 * authentication subtypes, so callers can catch them at either level.
 */
using System.Security;

namespace Brisalia.Commons.Security
{
    /// <summary>
    /// The base is written fully qualified because inside this namespace the simple name resolves
    /// to this class itself.
    /// </summary>
    public abstract class SecurityException : System.Security.SecurityException
    {
        public SecurityException(string message) : base(message) { }
        public SecurityException(string message, System.Exception inner) : base(message, inner) { }
    }

    public class ForbiddenException : SecurityException
    {
        public ForbiddenException(string message) : base(message) { }
        public ForbiddenException(string message, System.Exception inner) : base(message, inner) { }
    }

    public class AuthenticationException : SecurityException
    {
        public AuthenticationException(string message) : base(message) { }
        public AuthenticationException(string message, System.Exception inner) : base(message, inner) { }
    }
}
