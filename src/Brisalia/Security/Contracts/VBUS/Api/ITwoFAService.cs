/*
 * Declares the two-factor authentication requests: generating a code, verifying a code and
 * verifying a device. All three action numbers come from members of the same
 * TwoFAServiceHandler2FAActions type, and GenerateCode and VerifyDevice take the same
 * TwoFARequest.
 */
using System.Threading.Tasks;
using Brisalia.Commons.VBUS.Api;
using Brisalia.Commons.Api;
using TwoFAService.Contracts;

namespace Brisalia.Security.Contracts.VBUS.Api
{
    [VBusRequestInterface(IsSingleInstancePerCluster = true)]
    public interface ITwoFAService
    {
        [Action((ushort)TwoFAServiceHandler2FAActions.GenerateCode)]
        Task<TwoFAGenerateCodeResult> GenerateCode(TwoFARequest request);

        [Action((ushort)TwoFAServiceHandler2FAActions.VerifyCode)]
        Task<TwoFAVerifyResult> VerifyCode(TwoFAVerifyCodeRequest request);

        [Action((ushort)TwoFAServiceHandler2FAActions.VerifyDevice)]
        Task<TwoFAVerifyResult> VerifyDevice(TwoFARequest request);
    }
}
