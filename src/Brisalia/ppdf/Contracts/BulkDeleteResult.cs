/*
 * Reports how many items a bulk delete removed and the error messages it collected.
 */
using System.Collections.Generic;

namespace Brisalia.ppdf.Contracts
{
    public class BulkDeleteResult
    {
        public int DeletedItemCount { get; set; }
        public List<string> Errors { get; set; }
    }
}
