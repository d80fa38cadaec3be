/*
 * Holds a list of integer counters per Guid key, plus a list of integer dates.
 */
using System;
using System.Collections.Generic;

namespace Brisalia.Auth.Contracts
{
    public class DocumentReaderProgressReport
    {
        public Dictionary<Guid, List<int>> Counters { get; set; }
        public List<int> Dates { get; set; }
    }
}
