/*
 * Declares the session requests: creating a session from a CreateSessionRequest, reading session
 * info by id with an optional account id, marking a session as validated by two-factor
 * authentication, and creating a session directly from a DirectSessionRequest.
 */
using System.Threading.Tasks;
using Brisalia.Commons.VBUS.Api;
using Brisalia.Commons.Api;
using Brisalia.ppdf.Contracts;
using System;
using SessionService.Contracts;

namespace Brisalia.Security.Contracts.VBUS.Api
{
    [VBusRequestInterface]
    public interface ISessionService
    {
        [Action((ushort)CreateSessionOperation.CreateSession)]
        Task<SessionInfo> CreateSession(CreateSessionRequest sessionRequest);

        [Action((ushort)GetSessionInfoOperation.GetSessionInfo)]
        Task<SessionInfo> GetSessionInfo(Guid sessionId, Guid? accountId = null);

        [Action((ushort)MarkSessionAsValidatedBy2FAOperation.MarkSessionAsValidatedBy2FA)]
        Task<int> MarkSessionAsValidatedBy2FA(Guid sessionId, Guid accountId);

        [Action((ushort)DirectCreateSessionOperation.DirectCreateSession)]
        Task<SessionInfo> DirectCreateSession(DirectSessionRequest sessionRequest);
    }
}
