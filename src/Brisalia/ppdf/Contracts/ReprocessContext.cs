/*
 * Selects what to reprocess by an optional version, policy or folder id. It can also assign a
 * policy Guid per content type and hold a set of content types for
 * RestritProcessingForContentType.
 */
using System;
using System.Collections.Generic;

namespace Brisalia.ppdf.Contracts
{
    public class ReprocessContext
    {
        public Guid? VersionId { get; set; }
        
        public Guid? PolicyId { get; set; }
        
        public Guid? FolderId { get; set; }

        public Dictionary<string, Guid> SetPoliciesForContentType { get;  set; }

        public HashSet<string> RestritProcessingForContentType { get; set; }
    }
}
