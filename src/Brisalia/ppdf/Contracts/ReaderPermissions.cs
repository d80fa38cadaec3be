/*
 * ProcessInfo is a MessagePack-serialized progress record for a task. ReaderPermissionsRequest
 * asks, by external account and reader keys, for a list with pagination, sort columns, a filter
 * and tags, and can also carry SSO tokens.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Brisalia.Commons.Web.Rest;
using Brisalia.ppdf.Contracts;
using MessagePack;
using KeyAttribute = MessagePack.KeyAttribute;

namespace Brisalia.ppdf.Contracts
{
    /// <summary>
    /// MessagePack writes this class as an array in Key number order, so changing or reusing a
    /// number breaks the reading of data written earlier.
    /// </summary>
    [MessagePackObject]
    public class ProcessInfo
    {
        [Key(0)]
        public string TaskId { get; set; }
        [Key(1)]
        public int Progress { get; set; }
        [Key(2)]
        public string Message { get; set; }
        [Key(3)]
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

        /// <summary>
        /// String-to-string pairs passed along with the request.
        /// </summary>
        public Dictionary<string, string> SSOTokens { get; set; }
    }
}
