/*
 * Holds build metadata placed on an assembly. GetFromAssembly reads it back, and ToString renders
 * it as a single version line.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Brisalia.Commons.Diagnostics
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public class AssemblyVersionInfoAttribute : Attribute
    {
        public string VersionName { get; set; }
        public string BuildNumber { get; set; }
        public string CommitHash { get; set; }
        public string Branch { get; set; }
        public string BuildTime { get; set; }

        public static AssemblyVersionInfoAttribute GetFromAssembly(Assembly assembly = null)
        {
            if (assembly == null)
            {
                // Uses the assembly whose code called GetFromAssembly, so callers get their own
                // metadata by default.
                assembly = Assembly.GetCallingAssembly();
            }

            // Returns null when the assembly carries no such attribute.
            return assembly.GetCustomAttributes(typeof(AssemblyVersionInfoAttribute), false)
                .Select(attribute => (AssemblyVersionInfoAttribute)attribute).FirstOrDefault();
        }

        public override string ToString()
        {
            // All five values must be non-blank, otherwise the result is Unknown. For example,
            // 1.2, 45, branch main and commit abc give 1.2-b45 <BuildTime> git:main - abc.
            if (string.IsNullOrWhiteSpace(VersionName) ||
                string.IsNullOrWhiteSpace(BuildNumber) ||
                string.IsNullOrWhiteSpace(CommitHash) ||
                string.IsNullOrWhiteSpace(Branch) ||
                string.IsNullOrWhiteSpace(BuildTime))
            {
                return "Unknown";
            }

            return $"{VersionName}-b{BuildNumber} {BuildTime} git:{Branch} - {CommitHash}";
        }
    }
}
