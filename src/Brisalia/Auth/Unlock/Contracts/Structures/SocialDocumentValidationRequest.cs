/*
 * MessagePack request to validate one document version for an account, with the caller's client
 * metadata and an optional deletion date.
 */
using System;
using MessagePack;

namespace Brisalia.Auth.Unlock.Contracts.Structures
{
    [MessagePackObject]
    public class SocialDocumentValidationRequest
    {
        [Key(0)]
        public Guid AccountId { get; set; }
        [Key(1)]
        public Guid VersionId { get; set; }
        [Key(2)]
        public UserClientMetadata UserClient { get; set; }
        [Key(3)]
        public DateTime? DocumentDeletionDate { get; set; }
    }
}
