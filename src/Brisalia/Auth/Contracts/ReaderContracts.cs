/*
 * Defines a request for a reader's unique token by account and username, and a reader with
 * GroupPermission flags.
 */
namespace Brisalia.Auth.Contracts
{
	public class ReaderUniqueTokenRequest
	{
		public string AccountId { get; set; }
		public string Username { get; set; }
	}

	public class ReaderWithPermissions : Reader
	{
		public GroupPermission Permissions { get; set; }
	}
}
