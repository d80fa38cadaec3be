/*
 * Adds nothing to the ppdf PagedContract<T>; it only makes it available under this namespace.
 */
namespace Brisalia.Auth.Contracts
{
	public class PagedContract<T> : Brisalia.ppdf.Contracts.PagedContract<T>
	{
	}
}
