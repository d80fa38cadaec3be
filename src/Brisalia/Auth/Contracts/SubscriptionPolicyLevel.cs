/*
 * Subscription policy levels; None is 0, then Group 1 and Reader 2.
 */
namespace Brisalia.Auth.Contracts
{
    public enum SubscriptionPolicyLevel
    {
        None,
        Group,
        Reader
    }
}
