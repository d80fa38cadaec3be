/*
 * Builds an in-memory role configuration through fluent builders and serves it by name. Configure
 * hands the provider's own list to a RoleBuilder, so the roles it creates show up through the
 * provider at once. Each rule builder edits a role that is already in that list. A composite role
 * can only reference roles created before it.
 */
using System.Collections.Generic;
using System.Linq;

namespace Brisalia.Commons.Security
{
    public class BasicRoleConfigProvider : IRoleConfigProvider
    {
        private readonly List<Role> _roles;

        public BasicRoleConfigProvider()
        {
            _roles = new List<Role>();
        }

        /// <summary>
        /// Returns the live list, not a copy.
        /// </summary>
        public IEnumerable<Role> GetAllRoles() => _roles;

        /// <summary>
        /// The Where is deferred and runs again on each enumeration. Matching is case-sensitive,
        /// unknown names are skipped, and every role with a matching name is returned.
        /// </summary>
        public IEnumerable<Role> GetRolesByName(params string[] roleNames)
        {
            return _roles.Where(role => roleNames.Contains(role.Name));
        }

        public RoleBuilder Configure() => new RoleBuilder(_roles);
    }

    public class RoleBuilder
    {
        private readonly List<Role> _roles;

        public RoleBuilder(List<Role> roles)
        {
            _roles = roles;
        }

        /// <summary>
        /// The role is added before the builder is returned, so rules chained afterwards land on
        /// the stored role.
        /// </summary>
        public AllowByDefaultRuleBuilder CreateAllowByDefaultRole(string name, string appId = null, string description = null)
        {
            var role = CreateRole(name, appId, description, RuleBehaviourType.ALLOW_BY_DEFAULT);
            _roles.Add(role);
            return new AllowByDefaultRuleBuilder(role);
        }
        public DenyByDefaultRuleBuilder CreateDenyByDefaultRole(string name, string appId = null, string description = null)
        {
            var role = CreateRole(name, appId, description, RuleBehaviourType.DENY_BY_DEFAULT);
            _roles.Add(role);
            return new DenyByDefaultRuleBuilder(role);
        }
        /// <summary>
        /// Rules and SkipRules start empty so the rule builders can append to them.
        /// </summary>
        private static Role CreateRole(string name, string appId, string description, RuleBehaviourType type)
        {
            return new Role()
            {
                BehaviourType = type,
                Name = name,
                AppId = appId,
                Description = description,
                Rules = new List<Rule>(),
                SkipRules = new List<Rule>(),
            };
        }

        /// <summary>
        /// With roles A and B defined, the names A and B give a composite holding both, while
        /// naming an undefined C throws. The composite is added only after every name resolves, so
        /// a failure leaves the list unchanged. It cannot reference itself because it is not yet in
        /// the list.
        /// </summary>
        public void CreateCompositeRole(string name, string appId = null, string description = null, params string[] referencedRoles)
        {
            var role = new Role()
            {
                BehaviourType = RuleBehaviourType.USE_CHILD_ROLES,
                AppId = appId,
                Name = name,
                Description = description,
                Roles = new List<Role>()
            };
            foreach (var roleName in referencedRoles)
            {
                try
                {
                    // Single throws when zero or several roles have the name, and both cases are
                    // reported with the same missing-role message.
                    role.Roles.Add(_roles.Single(r => r.Name == roleName));
                }
                catch (System.InvalidOperationException)
                {
                    throw new System.InvalidOperationException(string.Format("'{0}' could not be created due missing role '{1}'", name, roleName));
                }
            }
            _roles.Add(role);
        }
}

    public class AllowByDefaultRuleBuilder
    {
        private readonly Role _role;
        public AllowByDefaultRuleBuilder(Role role)
        {
            _role = role;
        }

        /// <summary>
        /// One methods string applies to every URL given, so DenyIf("POST", "/a", "/b") adds two
        /// rules. DenyIf and AllowIf both write to Rules, and the meaning of a rule comes from the
        /// role's BehaviourType.
        /// </summary>
        public AllowByDefaultRuleBuilder DenyIf(string methods, string url, params string[] urls)
        {
            _role.Rules.Add(new Rule { Methods = methods, Url = url });
            _role.Rules.AddRange(urls.Select(u => new Rule { Methods = methods, Url = u }));

            return this;
        }

        public AllowByDefaultRuleBuilder SkipIf(string methods, string url, params string[] urls)
        {
            _role.SkipRules.Add(new Rule { Methods = methods, Url = url });
            _role.SkipRules.AddRange(urls.Select(u => new Rule { Methods = methods, Url = u }));

            return this;
        }
    }

    public class DenyByDefaultRuleBuilder
    {
        private readonly Role _role;
        public DenyByDefaultRuleBuilder(Role role)
        {
            _role = role;
        }

        public DenyByDefaultRuleBuilder AllowIf(string methods, string url, params string[] urls)
        {
            _role.Rules.Add(new Rule { Methods = methods, Url = url });
            _role.Rules.AddRange(urls.Select(u => new Rule { Methods = methods, Url = u }));

            return this;
        }

        public DenyByDefaultRuleBuilder SkipIf(string methods, string url, params string[] urls)
        {
            _role.SkipRules.Add(new Rule { Methods = methods, Url = url });
            _role.SkipRules.AddRange(urls.Select(u => new Rule { Methods = methods, Url = u }));

            return this;
        }
    }
}
