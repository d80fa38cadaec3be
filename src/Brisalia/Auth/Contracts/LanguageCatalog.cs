/*
 * Plain data class holding a path, a last-change time and a string-to-string content map.
 */
using System;

namespace Brisalia.Auth.Contracts
{
    using System.Collections.Generic;

    public class LanguageCatalog
    {
        public string Path { get; set; }

        public DateTime LastChange { get; set; }

        public Dictionary<string, string> Content { get; set; }
    }
}
