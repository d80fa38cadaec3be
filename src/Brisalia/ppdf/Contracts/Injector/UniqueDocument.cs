/*
 * Describes one unique copy of a document, holding its own password, copy id, user name,
 * referenced version id, optional policy and access overrides, and custom web viewer URL and
 * token.
 */
using System;

namespace Brisalia.ppdf.Contracts.Injector
{
    public class UniqueDocument
    {
        public string ProtectionPassword { get; set; }
        public string UniqueDocCopyId { get; set; }
        public string Username { get; set; }
        public Policy DocumentPolicyOverride { get; set; }
        public UniqueDocAccessOverride AccessOverride { get; set; }
        public Guid ReferencedDocVersionId { get; set; }
        public string Type { get; set; }
        public string CustomWebViewerUrl { get; set; }
        public string CustomWebViewerToken { get; set; }
        public string CustomField { get; set; }
        public bool UseRegularDrmPolicy { get; set; }
    }
}
