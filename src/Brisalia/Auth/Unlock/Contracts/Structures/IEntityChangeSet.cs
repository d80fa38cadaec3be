/*
 * Marker for change sets; MessagePack union keys 0 to 2 pick the concrete type when deserializing.
 */
using MessagePack;

namespace Brisalia.Auth.Unlock.Contracts.Structures
{
    [Union(0, typeof(PermissionsEntityChangeSet))]
    [Union(1, typeof(UserForAuthenticationChangeSet))]
    [Union(2, typeof(AccountProductChangeSet))]
    public interface IEntityChangeSet
    {
    }
}
