/*
 * Declares one request that validates a social document and returns a
 * SocialDocumentValidationResponse. It takes no request context and no cancellation token.
 */
using System.Threading.Tasks;
using Brisalia.Commons.VBUS.Api;
using Brisalia.Commons.Api;
using Brisalia.Auth.Unlock.Contracts.Structures;

namespace Brisalia.Security.Contracts.VBUS.Api
{
    [VBusRequestInterface(IsPrefixable = true)]
    public interface ISocialDocumentValidator
    {
        [Action((ushort)ValidateSocialDocumentOperations.ValidateSocialDocument)]
        Task<SocialDocumentValidationResponse> ValidateSocialDocument(SocialDocumentValidationRequest request);
    }
}
