/*
 * Reports a fixed log folder given at construction. It has nothing to flush, so ForceBuffersFlush
 * does nothing.
 */
namespace Brisalia.Commons.Diagnostics
{
    public class SimpleLogLibraryUtils : ILogLibraryUtils
    {
        private readonly string _path;

        public SimpleLogLibraryUtils(string path)
        {
            _path = path;
        }

        public string GetFolderPath()
        {
            return _path;
        }

        public void ForceBuffersFlush()
        {
        }
    }
}
