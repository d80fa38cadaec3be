/*
 * Builds paths relative to the folder an assembly was loaded from, turning Location into a local
 * path through Uri. GetExecutingAssembly resolves to the assembly holding this code, not the
 * caller's.
 */
using System.IO;
using System.Reflection;

namespace Brisalia.Commons.Config;

public static class AssemblyPathUtils
{
    public static string MakeRelativePath(this Assembly assembly, string relativePath)
        => Path.Combine(Path.GetDirectoryName(new System.Uri(assembly.Location).LocalPath)!, relativePath);

    public static string GetRelativePathToExecutingAssembly(string relativePath)
        => Assembly.GetExecutingAssembly().MakeRelativePath(relativePath);
}
