/*
 * Lists what a user may access: document and folder ids, document and folder external keys,
 * separate include-key lists and aliases. It also carries the user's unique token and a flag that
 * forces a password reset.
 */
using System;
using System.Collections.Generic;

namespace Brisalia.Auth.Contracts
{
	public class Permissions
	{
		public IEnumerable<Guid> DocIds { get; set; }

		public IEnumerable<Guid> FolderIds { get; set; }
		public IEnumerable<string> DocExternalKeys { get; set; }

        public IEnumerable<string> FolderExternalKeys { get; set; }

		public IEnumerable<string> DocIncludeExternalKeys { get; set; }

		public IEnumerable<string> FolderIncludeExternalKeys { get; set; }

		public IEnumerable<string> Aliases { get; set; }

		public string UserUniqueToken { get; set; }

		public bool ForcePasswordReset { get; set; }
	}
}
