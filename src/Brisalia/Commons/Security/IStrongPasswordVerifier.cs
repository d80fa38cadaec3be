/*
 * Tells whether a password counts as strong.
 */
namespace Brisalia.Commons.Security
{
    public interface IStrongPasswordVerifier
    {
        bool IsPasswordStrong(string password);
    }
}
