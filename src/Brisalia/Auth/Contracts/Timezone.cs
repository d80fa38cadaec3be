/*
 * A time zone as an id string and a name string.
 */
namespace Brisalia.Auth.Contracts
{
	public class Timezone
	{
		public string Id { get; set; }

		public string Name { get; set; }
	}
}
