using Brisalia.Commons.Security;

namespace Brisalia.Commons.Security
{
    /// <summary>
    /// USE_CHILD_ROLES - if this is parent role, you want to use behaviour which is defined in child roles
    /// ALLOW_BY_DEFAULT - this role is allowed by default. However, if some child roles deny some action default, it is still deined
    /// DENY_BY_DEFAULT - this role denies everything by default. If any child role allows some action, it is allowed.
    /// </summary>
    public enum RuleBehaviourType
    {
        USE_CHILD_ROLES,
        /// <summary>
        /// Defaults are asymmetric: a child deny wins under ALLOW_BY_DEFAULT, a child allow wins
        /// under DENY_BY_DEFAULT.
        /// </summary>
        ALLOW_BY_DEFAULT,
        DENY_BY_DEFAULT
    }
}
