/*
 * Holds an account Guid, a version Guid and an EipUrl string, all settable.
 */
using System;

namespace asyncReprocessor
{
    class AccountVersionId
    {
        public Guid AccountId { get; set; }
        public Guid VersionId { get; set; }
        public string EipUrl { get; set; }
    }
}
