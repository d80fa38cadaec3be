/*
 * Carries a document with flags for publishing its PDF and its web viewer output.
 */
namespace Brisalia.ppdf.Contracts
{
    public class ReprotectContext
    {
        public Document Document { get; set; }
        public bool PublishPdf { get; set; }
        public bool PublishWebViewer { get; set; }
    }
}
