/*
 * Separates user notifications from staff user notifications.
 */
namespace Brisalia.ppdf.Contracts
{
    public enum NotificationType
    {
        User,
        StaffUser
    }
}
