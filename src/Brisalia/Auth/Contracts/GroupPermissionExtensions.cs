/*
 * HasFeature returns true when permission shares at least one bit with flag.
 */
namespace Brisalia.Auth.Contracts
{
    public static class GroupPermissionExtensions
    {
        public static bool HasFeature(this GroupPermission permission, GroupPermission flag)
        {
            return (permission & flag) != 0;
        }
    }
}
