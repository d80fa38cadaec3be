/*
 * Carries the identifier of a document and of the folder it is to be moved into.
 */
using Brisalia.Commons.Security;
using System;

namespace Brisalia.ppdf.Contracts
{
    public class DocMoveContext
    {
        public Guid DocId { get; set; }

        public Guid TargetFolderId { get; set; }
    }
}
