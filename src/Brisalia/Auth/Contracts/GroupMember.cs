/*
 * Describes one reader's membership in a group: id, username, activation and join times, active
 * and enabled flags, last activity, notes, recovery email, registration status, email verification
 * and subscription end. MessagePack serializes it by keys 0 to 12.
 */
using MessagePack;
using System;

namespace Brisalia.Auth.Contracts
{
    [MessagePackObject]
    public class GroupMember
    {
        [Key(0)]
        public string Id { get; set; }

        [Key(1)]
        public string Username { get; set; }

        [Key(2)]
        public DateTime? ActivatedOn { get; set; }

        [Key(3)]
        public DateTime AddedToGroup { get; set; }

        [Key(4)]
        public bool IsActive { get; set; }

        [Key(5)]
        public bool IsEnabled { get; set; }

        [Key(6)]
        public DateTime? LastActivityDate { get; set; }

        [Key(7)]
        public string Notes { get; set; }

        [Key(8)]
        public string PasswordRecoveryEmail { get; set; }

        /// <summary>
        /// Permissions is a plain int here, unlike the GroupPermission-typed members in other
        /// contracts.
        /// </summary>
        [Key(9)]
        public int Permissions { get; set; }

        [Key(10)]
        public ReaderRegistrationStatus RegistrationStatus { get; set; }

        [Key(11)]
        public DateTime? EmailVerificationDate { get; set; }

        [Key(12)]
        public DateTime? SubscriptionEndDate { get; set; }
    }
}
