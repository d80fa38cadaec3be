/*
 * A report type plus id, document id and reader id strings, all settable.
 */
namespace Brisalia.Auth.Contracts.Reports
{
	public class ClearUsageReportRequest
	{
		public ReportType UsageReportType { get; set; }

		public string Id { get; set; }

		public string DocumentId { get; set; }

		public string ReaderId { get; set; }
	}
}
