/*
 * Registration states; None is 0, so it is the default value.
 */
namespace Brisalia.Auth.Contracts
{
    public enum ReaderRegistrationStatus
    {
        None,
        Pending,
        Registered
    }
}
