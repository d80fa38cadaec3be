/*
 * Holds the access-control result for a request (a global policy, per-entity levels, a reader
 * policy and group policies) and flattens it into one ordered sequence of policies. Both extension
 * methods gate on Levels being non-empty, so a result without levels grants nothing through them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MessagePack;
using Brisalia.Auth.Contracts;
using Brisalia.Commons.Dictionary;

namespace Brisalia.Auth.Unlock.Contracts.Structures
{
    [MessagePackObject]
    public class AclMeta
    {
        [Key(0)]
        public string Notes { get; set; }
        [Key(1)]
        public string CustomField { get; set; }
    }

    public class AccessPolicyLevel
    {
        public string Id { get; set; }
        public string AclEntityId { get; set; }

        public AccessPolicyLevelType Type { get; set; }

        public AclEntity Entity { get; set; }

        public AccessPolicy AssignedPolicy { get; set; }

        public AccessPolicy EntityPolicy { get; set; }
        public AclMeta Meta { get; set; }
    }

    public class AccessPolicyResult
    {
        public AccessPolicy Global { get; set; }
        public List<AccessPolicyLevel> Levels { get; set; }
        public AccessPolicy Reader { get; set; }
        public List<AccessPolicy> Groups { get; set; }
    }

    public static class AccessPolicyResultUtils
    {
        /// <summary>
        /// Lazy iterator: nothing runs until enumeration, and changes made to self before then are
        /// seen. Order is Global, then each entry of Groups as stored, then Reader, then every
        /// non-null AssignedPolicy in Levels order; EntityPolicy is never yielded. Example: Global
        /// set, two groups, no Reader, and three levels of which one has an assigned policy gives
        /// four items.
        /// </summary>
        public static IEnumerable<AccessPolicy> GetAccessPolicies(this AccessPolicyResult self)
        {
            if (self.Levels != null && self.Levels.Any())
            {
                if (self.Global != null)
                {
                    yield return self.Global;
                }
                
                if (self.Groups != null)
                {
                    foreach (var group in self.Groups)
                    {
                        yield return group;
                    }
                }

                if (self.Reader != null)
                {
                    yield return self.Reader;
                }
                
                foreach (var level in self.Levels)
                {
                    if (level.AssignedPolicy != null)
                    {
                        yield return level.AssignedPolicy;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same gate as GetAccessPolicies, so false means that method yields nothing.
        /// </summary>
        public static bool HasPotentialAccess(this AccessPolicyResult self)
        {
            return self.Levels != null && self.Levels.Any();
        }
    }
}
