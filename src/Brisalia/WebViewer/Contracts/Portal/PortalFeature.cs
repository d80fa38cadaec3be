/*
 * Combinable flags selecting which portal metadata fields apply, stored in a long.
 */
using System;

namespace Brisalia.WebViewer.Contracts.Portal
{
    /// <summary>
    /// Each member is a distinct bit, so Description | Authors equals 3.
    /// </summary>
    [Flags]
    public enum PortalFeature : long
    {
        None = 0,
        Description = 1 << 0,
        Authors = 1 << 1,
        DateAdded = 1 << 2,
        DateModified = 1 << 3,
        PublishedDate = 1 << 4
    }
}
