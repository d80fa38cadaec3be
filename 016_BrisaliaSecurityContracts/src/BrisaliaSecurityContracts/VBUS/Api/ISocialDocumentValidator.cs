using System.Threading.Tasks;
using VBusPInvoke.Api.Attributes;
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
