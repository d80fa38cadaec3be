/*
 * Builds the MVC results returned for a failed authorization request: an unauthorized response, or
 * a forbidden response carrying a message.
 */
using System.Web;
using System.Web.Mvc;

namespace Brisalia.Commons.Security.Mvc
{
    public interface IAuthorizationResponseFactory
    {
        ActionResult CreateUnauthorizedResponse(HttpContextBase context, AuthorizationRequest authorizationRequest);
        ActionResult CreateForbiddenResponse(HttpContextBase context, AuthorizationRequest authorizationRequest, string message);
    }
}
