/*
 * Orders trial account stages from in progress through the delete notification sent.
 */
namespace Brisalia.ppdf.Contracts
{
    public enum TrialAccountState
    {
        TrialInProgress = 0,
        TrialInProgressExpirationNotificationSent,
        TrialExpired,
        TrialExpiredDeleteNotificationSent
    }
}
