using System.Collections.Generic;
using System.Security.Principal;

namespace Brisalia.Commons.Security
{
    public class Principal : IPrincipal
    {
        /// <summary>
        /// Shared instance that AuthorizationMessageHandler matches by reference; an equal-looking
        /// new Principal is not treated the same.
        /// </summary>
        public static readonly Principal NULL_PRINCIPAL = new Principal(new Identity(), null);
        public IIdentity Identity { get; private set; }
        public List<Role> Roles { get; private set; }


        public bool IsInRole(string role)
        {
            return IsInRole(Roles, role);
        }

        /// <summary>
        /// Descends into child roles only when a role uses USE_CHILD_ROLES. Names are compared
        /// ordinally and case-sensitively.
        /// </summary>
        private bool IsInRole(List<Role> roles, string roleName)
        {
            if (roles != null)
            {
                foreach (var role in roles)
                {
                    if (role.Name == roleName)
                    {
                        return true;
                    }

                    if (role.BehaviourType == RuleBehaviourType.USE_CHILD_ROLES)
                    {
                        if (IsInRole(role.Roles, roleName))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Builds a new list on each read, with distinct names depth-first and each parent before
        /// its children. For example, admin with children editor and viewer, then viewer again,
        /// gives admin, editor, viewer.
        /// </summary>
        public List<string> RoleNames
        {
            get
            {
                var roleNames = new List<string>();
                AddRoleNamesToList(roleNames, Roles);
                return roleNames;
            }
        }

        private void AddRoleNamesToList(List<string> roleNames, List<Role> roles)
        {
            if (roles != null)
                foreach (var role in roles)
                {
                    if (!roleNames.Contains(role.Name))
                    {
                        roleNames.Add(role.Name);
                    }

                    if (role.BehaviourType == RuleBehaviourType.USE_CHILD_ROLES)
                    {
                        AddRoleNamesToList(roleNames, role.Roles);
                    }
                }
        }

        public Principal(IIdentity identity, List<Role> roles = null)
        {
            Identity = identity;

            // Roles is never null after construction, although child Role.Roles lists may be.
            if (roles == null)
            {
                roles = new List<Role>();
            }

            Roles = roles;
        }
    }
}
