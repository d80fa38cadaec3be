/*
 * Defines the MessagePack change sets that describe updates to permissions, users and account
 * products, each carrying an EntityVersion, plus the AclRow record used inside permission changes.
 * Key numbers fix each member's position in the serialized array, so renumbering or reusing a key
 * breaks reading of payloads written with the old layout.
 */
using System;
using System.Collections.Generic;
using MessagePack;
using Brisalia.Auth.Contracts;
using Brisalia.Commons.Dictionary;

namespace Brisalia.Auth.Unlock.Contracts.Structures
{
    /// <summary>
    /// Flat row tying an AclEntity kind and folder, document and version identifiers to an
    /// AccessPolicyId; it appears in both the changed and deleted row lists of
    /// PermissionsEntityChangeSet.
    /// </summary>
    [MessagePackObject]
    public class AclRow
    {
        [Key(0)]
        public Guid AccountId { get; set; }
        [Key(1)]
        public AclEntity Type { get; set; }
        [Key(2)]
        public Guid RowId { get; set; }
        [Key(3)]
        public Guid FolderId { get; set; }
        [Key(4)]
        public Guid DocId { get; set; }
        [Key(5)]
        public Guid DocVersionId { get; set; }
        [Key(6)]
        public string DocCode { get; set; }
        [Key(7)]
        public string AclEntityId { get; set; }
        [Key(8)]
        public Guid AccessPolicyId { get; set; }
        [Key(9)]
        public AclMeta Meta { get; set; }
    }

    /// <summary>
    /// Uses public fields rather than properties; MessagePack serializes both by their Key.
    /// Additions and deletions are listed separately per policy kind, and global policies are Guid
    /// pairs rather than AccountBasedId entries.
    /// </summary>
    [MessagePackObject]
    public class PermissionsEntityChangeSet : IEntityChangeSet
    {
        [Key(0)]
        public List<KeyValuePair<AccountBasedId, AccessPolicy>> ChangedUserPolicies;
        [Key(1)]
        public List<KeyValuePair<AccountBasedId, AccessPolicy>> ChangedGroupPolicies;
        [Key(2)]
        public List<KeyValuePair<AccountBasedId, AccessPolicy>> ChangedPolicies;
        [Key(3)]
        public IEnumerable<AccountBasedId> DeletedPolicies;
        [Key(4)]
        public List<KeyValuePair<Guid, Guid>> ChangedGlobalPolicies;

        [Key(5)]
        public List<AclRow> ChangedAclRows;
        [Key(6)]
        public List<AclRow> DeletedAclRows;
        [Key(7)]
        public List<AccountBasedId> DeletedUserPolicies;
        [Key(8)]
        public List<AccountBasedId> DeletedGroupPolicies;
        /// <summary>
        /// Version number carried with the change set; each of the three change-set classes keeps
        /// it as a public field at its highest key.
        /// </summary>
        [Key(9)]
        public long EntityVersion;
    }

    [MessagePackObject]
    public class UserForAuthenticationChangeSet : IEntityChangeSet
    {
        [Key(0)]
        public List<UserForAuthentication> AddedOrChanged { get; set; }
        [Key(1)]
        public List<KeyValuePair<Guid, string>> Removed { get; set; }
        [Key(2)]
        public List<KeyValuePair<AccountBasedId, bool>> IsActiveStateChanged { get; set; }
        [Key(3)]
        public long EntityVersion;
    }

    /// <summary>
    /// Each setting change is a list of Guid-keyed pairs, so order is kept and a Guid may appear
    /// more than once; nothing here merges duplicates.
    /// </summary>
    [MessagePackObject]
    public class AccountProductChangeSet : IEntityChangeSet
    {
        [Key(0)]
        public bool ReloadAccountProducts {get; set; }
        [Key(1)]
        public List<KeyValuePair<Guid, string >> DefaultWatermarkAddedOrChanged { get; set; }
        [Key(2)]
        public List<KeyValuePair<Guid, string>> SupportUrlAddedOrChanged { get; set; }
        
        [Key(3)]
        public List<KeyValuePair<Guid, List<KeyValuePair<string, string>>>> AccountSettings { get; set; }
        [Key(4)]
        public List<KeyValuePair<Guid, AccountProduct>> AccountProducts { get; set; }
        [Key(5)]
        public List<KeyValuePair<Guid, SsoLiteMode>> SSOLiteModeAddedOrChanged { get; set; }
        [Key(6)]
        public List<KeyValuePair<Guid, string>> TimeZoneAddedOrChanged { get; set; }
        [Key(7)]
        public List<KeyValuePair<Guid, int>> ForceUserPwdResetDaysAddedOrChanged { get; set; }
        [Key(8)]
        public List<KeyValuePair<Guid, int>> FailedLoginAttemptsCountAddedOrChanged { get; set; }
        [Key(9)]
        public List<Guid> ReloadAccountSettingsForIds { get; set; }
        [Key(10)]
        public List<KeyValuePair<Guid, string >> DateFormatAddedOrChanged { get; set; }
        [Key(11)]
        public long EntityVersion;
    }
}
