using System;

namespace Brisalia.ppdf.Contracts
{
    public class DocumentProcessingInfo
    {
        /// <summary>
        /// Ties a document version to its temporary protected PDF path.
        /// </summary>
        public Guid DocumentVersionId { get; set; }

        /// <summary>
        /// Absolute temporary path to protected PDF.
        /// </summary>
        public string AbsoluteProtectedPdfTempPath { get; set; }
    }
}
