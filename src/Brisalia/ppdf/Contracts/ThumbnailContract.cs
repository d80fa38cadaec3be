/*
 * Thumbnail record with an integer id, a Guid account key, a Guid item key and the thumbnail's
 * URL.
 */
using System;

namespace Brisalia.ppdf.Contracts
{
    public class Thumbnail
    {
        public int Id { get; set; }

        public Guid AccountExternalKey { get; set; }

        public Guid ExternalKey { get; set; }

        public string ThumbnailUrl { get; set; }
    }
}
