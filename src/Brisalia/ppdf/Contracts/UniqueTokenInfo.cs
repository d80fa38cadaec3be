/*
 * Token data for unique output. UniqueBaseTokenInfo holds the shared parts: username, access
 * policy and override, a cover page code with its cover page tokens, the result file name, and
 * flags. UniqueFileTokenInfo adds a single document code, and UniqueFolderZipTokenInfo adds a
 * folder id.
 */
using System;
using System.Collections.Generic;

namespace Brisalia.ppdf.Contracts
{
    /// <summary>
    /// Abstract, so it is created only through a subclass such as the two below.
    /// </summary>
    public abstract class UniqueBaseTokenInfo
    {
        public string Username { get; set; }

        public Policy AccessPolicy { get; set; }

        public UniqueDocAccessOverride AccessOverride { get; set; }

        public string CoverPageDocCode { get; set; }

        public Dictionary<string, string> CoverPageTokens { get; set; }

        public string ResultFileName { get; set; }

        public bool RequireProtectedFiles { get; set; }

        public bool UseRegularDrmPolicy { get; set; }
    }

    public class UniqueFileTokenInfo : UniqueBaseTokenInfo
    {
        public string DocCode { get; set; }
    }

    public class UniqueFolderZipTokenInfo : UniqueBaseTokenInfo
    {
        public Guid FolderId { get; set; }
    }
}
