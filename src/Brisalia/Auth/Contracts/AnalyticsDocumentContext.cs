/*
 * Identifies the document version behind an analytics event: version id, document code, document
 * id, file name and content type. MessagePack serializes it by keys 0 to 4.
 */
using MessagePack;
using System;

namespace Brisalia.Auth.Contracts
{
    [MessagePackObject]
    public class AnalyticsDocumentContext
    {
        [Key(0)]
        public Guid DocVersionId { get; set; }

        [Key(1)]
        public string DocCode { get; set; }

        [Key(2)]
        public Guid DocId { get; set; }

        [Key(3)]
        public string FileName { get; set; }

        [Key(4)]
        public string ContentType { get; set; }
    }
}
