/*
 * MessagePack writes each credential with its union key (0 to 11), which picks the concrete type
 * when the data is read back, so a key must keep its type once serialized data exists. Each kind
 * gives a username and a user id and can have its username replaced; ICredentialsHasTokens adds a
 * token dictionary for kinds that carry one.
 */
using System.Collections.Generic;
using MessagePack;

namespace Brisalia.Auth.Unlock.Contracts.Structures
{
    [Union(0, typeof(UserCredentials))]
    [Union(1, typeof(HashedUserCredentials))]
    [Union(2, typeof(UniqueDocCopyIdToken))]
    [Union(3, typeof(SsoLiteToken))]
    [Union(4, typeof(WebViewerSso))]
    [Union(5, typeof(PrintMeteringUsernameToken))]
    [Union(6, typeof(WebViewerSessionTokenVerification))]
    [Union(7, typeof(PhoneUnlockToken))]
    [Union(8, typeof(PortalDocumentCheck))]
    [Union(9, typeof(TwoFaUserCredentials))]
    [Union(10, typeof(DownloadProtectedUsernameToken))]
    [Union(11, typeof(DownloadUniqueUsernameToken))]
    public interface ICredentials
    {
        string GetUsername();

        string GetUserId();

        void SetUsername(string username);
    }

    public interface ICredentialsHasTokens
    {
        Dictionary<string, string> Tokens { get; set; }
    }
}
