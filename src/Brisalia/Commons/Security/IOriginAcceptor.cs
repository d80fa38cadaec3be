/*
 * Decides whether a principal is allowed from a given origin; marked obsolete in favour of
 * IRequestAcceptor.
 */
using System;

namespace Brisalia.Commons.Security
{
    [Obsolete("IOriginAcceptor has been superceded by IRequestAcceptor and kept only for backwards compatibility. Use IRequestAcceptor when possible.")]
    public interface IOriginAcceptor
    {
        bool IsOriginAccepted(Principal principal, string origin);
    }
}
