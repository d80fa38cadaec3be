/*
 * Carries the identifier of a folder and of the folder it is to be moved under.
 */
using Brisalia.Commons.Security;
using System;

namespace Brisalia.ppdf.Contracts
{
    public class FolderMoveContext
    {
        public Guid FolderId { get; set; }

        public Guid TargetFolderId { get; set; }
    }
}
