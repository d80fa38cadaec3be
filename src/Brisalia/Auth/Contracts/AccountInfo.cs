/*
 * Extends ppdf's AccountInfo with counts of readers and groups.
 */
namespace Brisalia.Auth.Contracts
{
    public class AccountInfo : ppdf.Contracts.AccountInfo
    {
	    public int ReadersCount { get; set; }
	    public int GroupsCount { get; set; }
    }
}
