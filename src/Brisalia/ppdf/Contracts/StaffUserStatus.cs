/*
 * Tells whether a staff user exists and whether access is assigned.
 */
namespace Brisalia.ppdf.Contracts
{
    public enum StaffUserStatus
    {
        NotExists,
        ExistsAccessNotAssinged,
        ExistsAccessAssigned
    }
}
