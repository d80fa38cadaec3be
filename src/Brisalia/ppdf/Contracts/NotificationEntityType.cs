/*
 * Names who a notification targets: a user, a group or a staff user.
 */
namespace Brisalia.ppdf.Contracts
{
    public enum NotificationEntityType
    {
        User,
        Group,
        StaffUser
    }
}
