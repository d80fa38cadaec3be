/*
 * Pairs one page of results with the total count of records.
 */
using System.Collections.Generic;

namespace Brisalia.ppdf.Contracts
{
    public interface IPaged<T>
    {
        IEnumerable<T> Results { get; set; }
        int TotalRecords { get; set; }
    }
}
