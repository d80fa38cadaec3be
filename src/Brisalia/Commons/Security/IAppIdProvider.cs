/*
 * Supplies the application's identifier as a string.
 */
namespace Brisalia.Commons.Security
{
    public interface IAppIdProvider
    {
        string AppId { get; }
    }
}
