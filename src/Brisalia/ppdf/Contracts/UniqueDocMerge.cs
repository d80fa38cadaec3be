/*
 * Request for a merged unique document. Versions can be listed by Guid, by code or by external
 * key, together with a copy id, a username, access overrides and a custom field.
 */
using System;
using System.Collections.Generic;

namespace Brisalia.ppdf.Contracts
{
    public class MergeUniqueDoc
    {
        public List<Guid> VersionIds { get; set; }

        public List<string> DocCodes { get; set; }

        public List<string> ExternalKeys { get; set; }

        public string UniqueDocCopyId { get; set; }

        public string Username { get; set; }

        public UniqueDocAccessOverride AccessPolicyOverride { get; set; }

        public string CustomField { get; set; }
    }
}
