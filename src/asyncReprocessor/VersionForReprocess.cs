/*
 * Tracks one version Guid, fixed at construction, with a reprocess status that starts as Initial
 * and can change later.
 */
using System;
using System.Diagnostics.Contracts;

namespace asyncReprocessor
{
    public class VersionForReprocess
    {
        public Guid Id { get; }
        public ReprocessStatus Status { get; set; }

        public VersionForReprocess(Guid id)
        {
            Status = ReprocessStatus.Initial;
            Id = id;
        }
    }
}
