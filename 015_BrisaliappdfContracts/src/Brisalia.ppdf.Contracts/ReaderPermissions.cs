using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Brisalia.Commons.Web.Rest;
using Brisalia.ppdf.Contracts;

namespace Brisalia.ppdf.Contracts
{
    public class ProcessInfo
    {
        public string TaskId { get; set; }
        public int Progress { get; set; }
        public string Message { get; set; }
        public DateTime LastChange { get; set; }

    }

    public class ReaderPermissionsRequest
    {
        public string ExternalAccountKey { get; set; }
        public string ExternalReaderKey { get; set; }
        
        public Commons.Web.Rest.Pagination Pagination { get; set; }
        public IEnumerable<SortColumn> SortColumns { get; set; }
        public string Filter { get; set; }
        public IEnumerable<string> Tags { get; set; }

        public Dictionary<string, string> SSOTokens { get; set; }
    }
}
