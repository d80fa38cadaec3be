/*
 * Descriptive facts about a document. File size and page count are nullable ints, so an unknown
 * value stays null instead of becoming 0.
 */
namespace Brisalia.WebViewer.Contracts
{
    public class DocumentMetadata
    {
        public string Title
        {
            get; set;
        }

        public string Author
        {
            get; set;
        }

        public string Creator
        {
            get; set;
        }

        public int? FileSizeInMb
        {
            get; set;
        }

        public int? PageCount
        {
            get; set;
        }
    }
}
