/*
 * Supplies the names of the log groups to include.
 */
using System.Collections.Generic;
using Brisalia.Commons.Diagnostics;

namespace Brisalia.Commons.Diagnostics
{
    public interface IIncludedLogGroupsProvider
    {
        IEnumerable<string> GetIncludedGroups();
    }
}
