/*
 * Pairs a document id and name with an integer open count.
 */
namespace Brisalia.Auth.Contracts.Reports
{
	public class ReaderUsage
	{
		public string DocumentId { get; set; }

		public string Name { get; set; }

		public int OpenCount { get; set; }
	}
}
