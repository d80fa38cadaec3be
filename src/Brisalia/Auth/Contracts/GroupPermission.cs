/*
 * Group permissions as combinable bit flags: ViewMembers | ViewReports is 1 | 4 = 5.
 */
using System;

namespace Brisalia.Auth.Contracts
{
    [Flags]
    public enum GroupPermission
    {
        None = 0,
        ViewMembers = 1 << 0,
        ManageMembers = 1 << 1,
        ViewReports = 1 << 2
    }
}
