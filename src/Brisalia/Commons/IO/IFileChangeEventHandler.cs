/*
 * Receives a callback with path and checksum when a file is set up after a change or addition, and
 * when it is released after a change, deletion, parent folder deletion or Dispose.
 */
namespace Brisalia.Commons.IO
{

    public enum FileInitReason
    {
        Changed,
        NewFileAdded
    };

    public enum FileDisposeReason
    {
        Changed,
        Deleted,
        ParentFolderDeleted,
        DisposeCalled
    };

    public interface IFileChangeEventHandler
    {
        void OnFileInit(string filePath, string checksum, FileInitReason reason);
        void OnFileDispose(string filePath, string checksum, FileDisposeReason reason);
    }
}
