/*
 * Defines MessagePack records for permission grants, groups and readers in the full permission
 * data set. Each uses integer keys, so the serialized form is a positional array, and renumbering
 * a key breaks data already stored or sent. PeGroup and PeReader inherit a DRM policy at key 0
 * from PeObjectWithDrm, which is why their own keys start above zero.
 */
using MessagePack;
using System;
using System.Collections.Generic;
using Brisalia.Auth.Contracts;
using Brisalia.Commons.Web.Contracts;
using Brisalia.ppdf.Contracts;

namespace Brisalia.Security.Contracts.VBUS.Api.FullPermissionDataObjects
{
    /// <summary>
    /// One grant row; every target field is nullable or a string, so a grant can name any mix of
    /// folder, policy, user, group and document.
    /// </summary>
    [MessagePackObject]
    public class PePermission
    {
        [Key(0)]
        public Guid PermissionId { get; set; }

        [Key(1)]
        public string AccountId { get; set; }

        [Key(2)]
        public DateTime CreatedOn { get; set; }

        [Key(3)]
        public Guid? FolderId { get; set; }

        [Key(4)]
        public Guid? PolicyId { get; set; }

        [Key(5)]
        public string UserId { get; set; }

        [Key(6)]
        public string GroupId { get; set; }

        [Key(7)]
        public Guid? DocId { get; set; }
    }

    [MessagePackObject]
    public class PeGroup : PeObjectWithDrm
    {
        [Key(1)]
        public bool IsActive { get; set; }

        [Key(2)]
        public string GroupId { get; set; }

        [Key(3)]
        public string Name { get; set; }

        /// <summary>
        /// Starts as an empty set, so a new group has no members rather than a null set, and a
        /// repeated user id is stored once.
        /// </summary>
        [Key(4)]
        public HashSet<string> UserIds { get; set; } = new HashSet<string>();
    }

    [MessagePackObject]
    public class PeReader : PeObjectWithDrm
    {
        [Key(2)]
        public bool IsActive { get; set; }

        [Key(3)]
        public string ReaderId { get; set; }

        [Key(4)]
        public string Name { get; set; }

        [Key(5)]
        public DateTimeOffset? SubscriptionStartDate { get; set; }

        [Key(6)]
        public DateTimeOffset? SubscriptionEndDate { get; set; }
    }
}
