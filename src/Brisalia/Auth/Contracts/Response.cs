/*
 * Wraps a result as a success flag, an error message and the returned entity.
 */
namespace Brisalia.Auth.Contracts
{
	public class EntityResponse<T>
	{
		public bool Success { get; set; }
		public string Error { get; set; }
		public T Entity { get; set; }
	}
}
