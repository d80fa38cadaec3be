/*
 * Names the notification channel, either email or API.
 */
namespace Brisalia.ppdf.Contracts
{
    public enum NotificationSubType
    {
        Email,
        Api
    }
}
