/*
 * Numbers entity kinds explicitly from one, so the default zero matches no member.
 */
namespace Brisalia.Auth.Unlock.Contracts.Structures
{
    public enum AuthEntityType
    {
        User = 1,
        Group = 2,
        Perms = 3,
        GroupMembers = 4,
        AccountProduct = 5,
    }
}
