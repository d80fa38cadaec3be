/*
 * Adds nothing to Pagination; it makes the type available under this namespace.
 */
namespace Brisalia.Auth.Contracts
{
	public class Page : Brisalia.Commons.Web.Rest.Pagination
	{
	}
}
