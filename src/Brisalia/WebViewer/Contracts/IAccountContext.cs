/*
 * Read-only view of an account's password-recovery options and its external key; PortalContext
 * implements it.
 */
namespace Brisalia.WebViewer.Contracts
{
    public interface IAccountContext
    {
        bool PasswordRecoveryAllow { get; }

        string PasswordRecoveryCustomUrl { get; }

        string PasswordRecoveryTitle { get; }

        string ExternalAccountKey { get; }
    }
}
