/*
 * Records one logged activity: its type, when it happened, and the IP address, viewer app, device
 * and client platform involved. It also records which account, staff user, target user, folder,
 * document and version the activity concerned. Most related entities appear up to three ways: by
 * internal integer id, by Guid and by external key, with names and emails alongside for users.
 * Required marks the type, the timestamp, and the account and staff-user references for
 * validation.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Brisalia.ppdf.Contracts
{
    public class Activity
    {
        [Required]
        public int InternalId { get; set; }

        [Required]
        public Guid Id { get; set; }

        [Required]
        public string Type { get; set; }

        [Required]
        public DateTime CreatedDate { get; set; }

        public string IpAddress { get; set; }

        public string ViewerApp { get; set; }

        public string Messages { get; set; }

        public string DeviceId { get; set; }

        /// <summary>
        /// Required on a nullable int makes validation fail when the value is null, even though the
        /// type allows null.
        /// </summary>
        [Required]
        public int? AccountInternalId { get; set; }

        [Required]
        public int? StaffUserInternalId { get; set; }

        public string StaffUserName { get; set; }

        public string StaffUserEmail { get; set; }

        public int? TargetUserInternalId { get; set; }

        public string TargetUserName { get; set; }

        public string TargetUserEmail { get; set; }

        public int? FolderInternalId { get; set; }

        public string FolderName { get; set; }

        public int? DocInternalId { get; set; }

        public int? VersionInternalId { get; set; }

        public string DocCode { get; set; }

        [Required]
        public Guid? AccountId { get; set; }

        public string PubExternalKey { get; set; }

        public string UserExternalKey { get; set; }
        public string TargetUserExternalKey { get; set; }

        public string FolderExternalKey { get; set; }
        public string DocumentExternalKey { get; set; }
        public string VersionExternalKey { get; set; }

        [Required]
        public Guid? StaffUserId { get; set; }

        public Guid? TargetUserId { get; set; }

        public Guid? FolderId { get; set; }

        public Guid? DocId { get; set; }

        public Guid? VersionId { get; set; }

        public string CustomField { get; set; }

        public string ClientPlatform { get; set; }
        public string ClientPlatformLanguage { get; set; }
    }
}
