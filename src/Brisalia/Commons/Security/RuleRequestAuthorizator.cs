using Common.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using static System.Environment;
using System;

namespace Brisalia.Commons.Security
{
    /// <summary>
    /// A request is public if it matches PublicUrls or PublicMethods. Otherwise the principal's
    /// roles are tried in order.
    /// </summary>
    public class RuleRequestAuthorizator : IRequestAuthorizator
    {
        private readonly ILog _log = LogManager.GetLogger<RuleRequestAuthorizator>();

        public List<string> PublicUrls { get; set; }
        public List<string> PublicMethods { get; set; }

        // one builder a thread: the one authorizator serves concurrent requests
        [ThreadStatic]
        static StringBuilder _authFailLogBuilder;

        public RuleRequestAuthorizator()
        {
            PublicUrls = new List<string>();
            PublicMethods = new List<string>();
        }

        public bool HasNoAuthorization(AuthorizationRequest request)
        {
            // A match in PublicMethods opens every URL for that method. Names are compared whole,
            // ignoring case.
            return (PatternMatcher.ContainsMethodAndUrlMatch(PublicUrls, request) || PublicMethods.Contains(request.HttpMethod, StringComparer.InvariantCultureIgnoreCase));
        }

        public bool AuthorizePrincipal(Principal principal, AuthorizationRequest request)
        {
            // Only PublicUrls is checked here. PublicMethods takes effect through
            // HasNoAuthorization.
            if (PatternMatcher.ContainsMethodAndUrlMatch(PublicUrls, request))
            {
                _log.Debug(m => m("url '{0}' is public", request.Url));
                return true;
            }

            _log.Debug(m => m("authorizing principal={0} url={1}", principal.Identity.Name, request.Url));
            // The builder is replaced on every call. AuthorizeByRoles appends without a null
            // check, and a trail left by an earlier request on this thread must not show up in
            // this log.
            _authFailLogBuilder = new StringBuilder();
            var result = AuthorizeByRoles(principal.Roles, request);

            if (!result)
            {
                _log.Debug("Authorization attempt traversed the following roles but request was unauthorized:");
                // A failure while logging must not change the authorization result.
                try
                {
                    // Trims the trailing newline that AppendLine leaves.
                    _log.Debug(_authFailLogBuilder.ToString().Trim(NewLine.ToCharArray()));
                }
                catch (Exception e)
                {
                    _log.Error("FAILED ON LOG STATEMENT");
                    _log.Error(e);
                }
            }

            return result;
        }

        /// <summary>
        /// Roles are tried in order and the first one that grants stops the loop. A null AppId
        /// applies to every app, a differing AppId skips the role, and a null list or an unmatched
        /// BehaviourType leaves false.
        /// </summary>
        private bool AuthorizeByRoles(List<Role> roles, AuthorizationRequest req)
        {
            var result = false;
            if (roles != null)
            {
                foreach (var role in roles)
                {
                    if (role.AppId == null ||
                      string.Equals(role.AppId, req.AppId, StringComparison.InvariantCultureIgnoreCase))
                    {
                        _authFailLogBuilder.AppendLine($"    interpreting role {role.Name}:{Enum.GetName(role.BehaviourType.GetType(), role.BehaviourType)}");

                        switch (role.BehaviourType)
                        {
                            case RuleBehaviourType.ALLOW_BY_DEFAULT:
                                result = AuthorizeAllowByDefault(role, req);
                                break;
                            case RuleBehaviourType.DENY_BY_DEFAULT:
                                result = AuthorizeDenyByDefault(role, req);
                                break;
                            case RuleBehaviourType.USE_CHILD_ROLES:
                                // Child roles are evaluated the same way. A granting child grants
                                // for the parent.
                                result = AuthorizeByRoles(role.Roles, req);
                                break;
                        }
                    }
                    else
                    {
                        _authFailLogBuilder.AppendLine($"    skipping role appId={role.AppId} role={role.Name}");
                    }

                    if (result)
                    {
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Denies unless a rule matches. A skipped role, or one with null Rules, denies.
        /// </summary>
        private bool AuthorizeDenyByDefault(Role role, AuthorizationRequest req)
        {
            var result = false;
            if (!HasToSkip(role, req))
            {
                if (role.Rules != null)
                {
                    foreach (var rule in role.Rules)
                    {
                        if (IsMatch(req, rule))
                        {
                            _log.Debug(m => m("request {0}:{1} authorized by {2} => {3}:{4}", req.Url, req.HttpMethod, role.Name, rule.Url, rule.Methods));

                            result = true;
                            break;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// A matching skip rule means the role's rules are not consulted, so its default stands. A
        /// deny-by-default role then denies and an allow-by-default role allows.
        /// </summary>
        private bool HasToSkip(Role role, AuthorizationRequest req)
        {
            var result = false;
            if (role.SkipRules != null)
            {
                foreach (var rule in role.SkipRules)
                {
                    if (IsMatch(req, rule))
                    {
                        _log.Debug(m => m("role {2} skipped for request {0}:{1} => {3}:{4}", req.Url, req.HttpMethod, role.Name, rule.Url, rule.Methods));

                        result = true;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Allows unless a rule matches. A skipped role, or one with null Rules, allows.
        /// </summary>
        private bool AuthorizeAllowByDefault(Role role, AuthorizationRequest req)
        {
            var result = true;
            if (!HasToSkip(role, req))
            {
                if (role.Rules != null)
                {
                    foreach (var rule in role.Rules)
                    {
                        if (IsMatch(req, rule))
                        {
                            _log.Debug(m => m("request {0}:{1} denied by {2} => {3}:{4}", req.Url, req.HttpMethod, role.Name, rule.Url, rule.Methods));

                            result = false;
                            break;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Both the method list and the url pattern of the rule must match.
        /// </summary>
        private static bool IsMatch(AuthorizationRequest req, Rule rule)
        {
            return PatternMatcher.IsMethodMatch(rule.Methods, req.HttpMethod) &&
                   PatternMatcher.IsUrlMatch(rule.Url, req.Url);
        }
    }
}
