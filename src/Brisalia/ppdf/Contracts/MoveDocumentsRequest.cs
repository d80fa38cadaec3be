/*
 * Describes moving documents between two folders, chosen by identifier array and a filter string.
 */
using System;

namespace Brisalia.ppdf.Contracts
{
    public class MoveDocumentsRequest
    {
        public Guid SourceFolderId { get; set; }
        public Guid DestinationFolderId { get; set; }
        public Guid[] DocumentIds { get; set; }
        public string Filter { get; set; }
    }
}
