namespace Brisalia.WebViewer.Contracts.G4S
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Objects holds the files, Relationships links pairs by int id, and PageContentsMetadata
    /// carries per-page numbering.
    /// </summary>
    public class G4SBase
    {
        public IEnumerable<G4SFile> Objects { get; set; }
        public IEnumerable<G4SRelationship> Relationships { get; set; }
        public IEnumerable<G4SContentMetadata> PageContentsMetadata { get; set; }
    }

    public class G4SContentMetadata
    {
        /// <summary>
        /// Same int id type as G4SFile.Id and G4SRelationship.
        /// </summary>
        public int PageContentId { get; set; }
        public int Number { get; set; }
        public string ThumbnailKey { get; set; }
    }

    /// <summary>
    /// Uri is relative; the client adds the host or streams the resource.
    /// </summary>
    public class G4SFile
    {
        public int Id { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// Path to a file (client should add domain name or stream resource to client)
        /// </summary>
        public string Uri { get; set; }
    }

    /// <summary>
    /// Directed link: SourceId points to TargetId.
    /// </summary>
    public class G4SRelationship
    {
        public int SourceId { get; set; }
        public int TargetId { get; set; }
    }

    /// <summary>
    /// Data holds the image as a base64 string, not as raw bytes.
    /// </summary>
    public class G4SThumbnail
    {
        public string Key { get; set; }

        /// <summary>
        /// Thumbnail in base64
        /// </summary>
        public string Data { get; set; }
    }
}
