using MessagePack;

namespace Brisalia.Auth.Unlock.Contracts.Structures
{
    /// <summary>
    /// The user an unlock or a notification event is about; no caller reads a member yet.
    /// </summary>
    [MessagePackObject]
    public class UserForAuthentication
    {
    }
}
