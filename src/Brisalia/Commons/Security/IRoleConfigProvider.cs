/*
 * Supplies every configured role, or only the roles matching the given names.
 */
using System.Collections.Generic;
using Brisalia.Commons.Security;

namespace Brisalia.Commons.Security
{
    public interface IRoleConfigProvider
    {
        IEnumerable<Role> GetAllRoles();
        IEnumerable<Role> GetRolesByName(params string[] roleNames);
    }
}
