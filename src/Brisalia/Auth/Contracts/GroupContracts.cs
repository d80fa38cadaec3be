/*
 * Defines group contracts: an id and name pair for selectors, and a group carrying its
 * GroupPermission flags. The membership change set starts with empty lists and an empty
 * dictionary, so callers can add entries without null checks.
 */
using System.Collections.Generic;

namespace Brisalia.Auth.Contracts
{
	public class GroupSelectorViewModel
	{
		public string Id { get; set; }

		public string Name { get; set; }
	}

	public class GroupWithPermissions : Group
    {
        public GroupPermission GroupPermissions { get; set; }
    }

    public class MembershipUpdate {
        public List<string> AddedIds { get; set; } = new List<string>();
        public List<string> RemovedIds { get; set; } = new List<string>();
		public Dictionary<string, GroupPermission> ChangedPermissions { get; set; } = 
			new Dictionary<string, GroupPermission>();
	}

}
