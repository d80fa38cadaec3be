/*
 * Locates one document version by folder path, version id, document id and code.
 */
using System;

namespace Brisalia.Auth.Contracts
{
    public class ContentInfo
    {
        public string FolderPath { get; set; }
        public Guid VersionId { get; set; }
        public Guid DocId { get; set; }
        public string DocCode { get; set; }
    }
}
