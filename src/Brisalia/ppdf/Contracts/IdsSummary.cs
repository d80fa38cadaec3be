/*
 * Groups an account identifier with an optional main folder and per-media policy identifiers,
 * packed by MessagePack in Key-number order, where nullable fields may be nil.
 */
using System;
using MessagePack;

namespace Brisalia.ppdf.Contracts
{
    [MessagePackObject]
    public class IdsSummary
    {
        [Key(0)]
        public Guid UniqueAccountId { get; set; }
        [Key(1)]
        public Guid? MainFolderId { get; set; }
        [Key(2)]
        public Guid? PolicyIdDocuments { get; set; }
        [Key(3)]
        public Guid? PolicyIdVideos { get; set; }
        [Key(4)]
        public Guid? PolicyIdAudio { get; set; }
    }
}
