/*
 * Resolves relative paths against a fixed base folder set at construction. A null base is
 * rejected, and a rooted relativePath comes back unchanged from Path.Combine.
 */
using System;
using System.IO;

namespace Brisalia.Commons.Config
{
    public class BasePathProvider : IPathProvider
    {
        public string BasePath { get; }

        public BasePathProvider(string basePath)
        {
            if (basePath == null) throw new ArgumentNullException(nameof(basePath));
            BasePath = basePath;
        }

        public string GetAbsolutePath(string relativePath)
        {
            return Path.Combine(BasePath, relativePath);
        }
    }
}
