/*
 * Turns a relative path into an absolute one.
 */
namespace Brisalia.Commons.Config
{
    public interface IPathProvider
    {
        string GetAbsolutePath(string relativePath);
    }
}
