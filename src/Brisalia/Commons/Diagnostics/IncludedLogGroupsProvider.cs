/*
 * Supplies a fixed set of log group names. GetIncludedGroups returns exactly the sequence passed
 * to the constructor, without copying or filtering it.
 */
using System.Collections.Generic;

namespace Brisalia.Commons.Diagnostics
{
    public class IncludedLogGroupsProvider : IIncludedLogGroupsProvider
    {
        private readonly IEnumerable<string> _includedGroups;

        public IncludedLogGroupsProvider(IEnumerable<string> includedGroups)
        {
            _includedGroups = includedGroups;
        }

        public IEnumerable<string> GetIncludedGroups()
        {
            return _includedGroups;
        }
    }
}
