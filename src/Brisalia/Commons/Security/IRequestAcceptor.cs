/*
 * Decides whether a principal's authorization request is accepted.
 */
using System.Security.Claims;

namespace Brisalia.Commons.Security
{
    public interface IRequestAcceptor
    {
        bool IsRequestAccepted(Principal principal, AuthorizationRequest request);
    }
}
