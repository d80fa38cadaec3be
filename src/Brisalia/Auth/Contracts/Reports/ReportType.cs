/*
 * Report kinds; Document, the only one, is 0 and the default.
 */
namespace Brisalia.Auth.Contracts.Reports
{
	public enum ReportType
	{
		Document
	}
}
