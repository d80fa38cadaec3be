/*
 * Uses the folder of the process entry assembly, fixed when the provider is created, as the base
 * for relative paths.
 */
using System.IO;
using System.Reflection;

namespace Brisalia.Commons.Config
{
    public class ExecutablePathProvider : BasePathProvider
    {        
        public ExecutablePathProvider() : base(GetExecutableBasePath())
        {
        }

        private static string GetExecutableBasePath()
        {
            var executablePath = Assembly.GetEntryAssembly().Location;
            return Path.GetDirectoryName(executablePath);
        }
    }
}
