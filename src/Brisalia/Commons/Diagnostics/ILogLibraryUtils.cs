/*
 * Gives the logging library's folder path and forces its buffers to flush.
 */
namespace Brisalia.Commons.Diagnostics
{
    public interface ILogLibraryUtils
    {
        string GetFolderPath();
        void ForceBuffersFlush();
    }
}
