/*
 * Declares the MessagePack payload that bundles an account's documents, folders, access policies,
 * permissions, groups and readers into one FullPermissionData object, plus the document and folder
 * records it holds. The dictionaries give lookups by id: documents, folders and policies by Guid,
 * and groups and readers by string id. Permissions stay a plain list, so several grants may refer
 * to the same folder, document or principal.
 */
using MessagePack;
using System;
using System.Collections.Generic;

namespace Brisalia.Security.Contracts.VBUS.Api.FullPermissionDataObjects
{
    /// <summary>
    /// Pairs an account and a folder as two Guids; unlike PePermission, the account id here is a
    /// Guid, not a string.
    /// </summary>
    [MessagePackObject]
    public class FolderAndAccId
    {
        [Key(0)]
        public Guid AccountId { get; set; }
        [Key(1)]
        public Guid FolderId { get; set; }
    }

    [MessagePackObject]
    public class FullPermissionData
    {
        [Key(0)]
        public Dictionary<Guid, PeDoc> Documents { get; set; } //<Document Id, Document>
        [Key(1)]
        public Dictionary<Guid, PeFolder> Folders { get; set; } //<Document Folder Id, Folder>
        /// <summary>
        /// A flat list of folder ids with no tree shape; the type does not prevent duplicates.
        /// </summary>
        [Key(2)]
        public List<Guid> FolderAndSubfolderIds { get; set; }
        [Key(3)]
        public string AccVersion { get; set; }
        /// <summary>
        /// Nullable, so the payload may carry no global policy id at all.
        /// </summary>
        [Key(4)]
        public Guid? GlobalPolicyId { get; set; }
        [Key(5)]
        public Dictionary<Guid, PeAccessPolicy> AccessPolicies { get; set; }
        [Key(6)]
        public List<PePermission> Permissions { get; set; }
        [Key(7)]
        public Dictionary<string, PeGroup> Groups { get; set; } //<Group Id, Group>
        [Key(8)]
        public Dictionary<string, PeReader> Readers { get; set; } //<Individual User Id, Individual user>
        [Key(9)]
        public string DateFormat { get; set; }
        [Key(10)]
        public string TimeZone { get; set; }
    }

    [MessagePackObject]
    public class PeFolderPath
    {
        [Key(0)]
        public Guid Id { get; set; }
        [Key(1)]
        public int FolderId { get; set; }
        [Key(2)]
        public string Path { get; set; }

    }

    [MessagePackObject]
    public class PeDoc
    {
        [Key(0)]
        public string FileName { get; set; }
        [Key(1)]
        public string PolicyName { get; set; }
        [Key(2)]
        public Guid PolicyId { get; set; }
        [Key(3)]
        public string VersionName { get; set; }
        [Key(4)]
        public Guid VersionId { get; set; }
        [Key(5)]
        public DateTime VersionCreatedDate { get; set; }
        /// <summary>
        /// A record has both this int DocId and a Guid Id; the Guid key type of the Documents
        /// dictionary matches Id, not this field.
        /// </summary>
        [Key(6)]
        public int DocId { get; set; }
        [Key(7)]
        public Guid Id { get; set; }
        [Key(8)]
        public string Title { get; set; }
        [Key(9)]
        public string DocTypeKey { get; set; }
        [Key(10)]
        public int FolderId { get; set; }
        [Key(11)]
        public string VersionStatusKey { get; set; }
        [Key(12)]
        public bool IsSocial { get; set; }
    }

    [MessagePackObject]
    public class PeFolder
    {
        [Key(0)]
        public Guid Id { get; set; }
        [Key(1)]
        public string Name { get; set; }
        [Key(2)]
        public string Path { get; set; }
        [Key(3)]
        public int FolderId { get; set; }
    }
}
