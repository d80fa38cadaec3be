/*
 * Display name and email address of one notification recipient, as listed in TargetUsersResponse.
 */
using MessagePack;

namespace NotificationService.Contracts
{
    [MessagePackObject]
    public class TargetUser
    {
        [Key(0)]
        public string DisplayName;

        [Key(1)]
        public string EmailAddress;
    }
}
