/*
 * Declares published session notifications: removing one session, removing only its cached copy,
 * or removing all sessions of an account.
 */
using System;
using Brisalia.Commons.VBUS.Api;

namespace Brisalia.Security.Contracts.VBUS
{
    [VBusPublishInterfaceAttribute]
    public interface ISessionServiceChannel
    {

        void RemoveSession(Guid sessionId, Guid accountId);

        void RemoveCachedSession(Guid sessionId, Guid accountId);

        void RemoveAccountSessions(Guid accountId);
    }
}
