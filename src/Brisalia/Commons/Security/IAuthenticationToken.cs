/*
 * Empty marker interface: implementing it adds no members to a type.
 */
namespace Brisalia.Commons.Security
{
    public interface IAuthenticationToken
    {
    }
}
