/*
 * Pairs the Guid identifier of a cached entry with its metadata string.
 */
namespace Brisalia.WebViewer.Contracts
{
    using System;

    public class CacheResult
    {
        public Guid Id { get; set; }

        public string Metadata { get; set; }
    }
}
