/*
 * Marks a version as active or revoked; Active is 0, the default.
 */
namespace Brisalia.ppdf.Contracts
{
    public enum VersionStatus
    {
        Active,
        Revoked
    }
}
