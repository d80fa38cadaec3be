using System;
using System.Collections.Generic;

namespace Brisalia.Auth.Contracts
{
    public class DocumenReaderProgressReport
    {
        public Dictionary<Guid, List<int>> Counters { get; set; }
        public List<int> Dates { get; set; }
    }
}
