/*
 * A reader's id, username and password as plain settable strings.
 */
namespace Brisalia.Auth.Contracts
{
	public class Reader
	{
		public string Id { get; set; }

		public string Username { get; set; }

		public string Password { get; set; }
	}
}
