/*
 * A group's id, name, reader ids and group ids; both id lists start empty, not null.
 */
using System.Collections.Generic;

namespace Brisalia.Auth.Contracts
{
	public class Group
	{
		public string Id { get; set; }

		public string Name { get; set; }

		public List<string> ReaderIds { get; set; } = new List<string>();

		public List<string> GroupIds { get; set; } = new List<string>();
	}
}
