/*
 * Builds up the state of one unlock request in three layers: BeginProcessingContext holds product,
 * request, watermark tokens and tracing; AuthenticatedProcessingContext adds the resolved user and
 * group membership; ProcessingContext adds the chosen access policy and validation state. Each
 * class extends the previous one, so a later-stage context carries every earlier field.
 */
using System.Collections.Generic;
using Brisalia.Auth.Contracts;
using Brisalia.Auth.Unlock.Contracts;

namespace Brisalia.Auth.Unlock.Contracts.Structures
{
    public class ProcessingFlags
    {
        /// <summary>
        /// Defaults to SkipInternal when nothing sets the flag.
        /// </summary>
        GroupMergePolicy mergePolicy = GroupMergePolicy.SkipInternal;
        public GroupMergePolicy GroupMergePolicy { get => mergePolicy; set => mergePolicy = value; }
    }
    public class BeginProcessingContext
    {
        public AccountProduct Product { get; set; }
        public UnlockRequest Request { get; set; }
        public bool UseRegularDrmPolicy { get; set; }
        public Dictionary<string, string> CustomWatermarkTokens { get; set; }
        public IReadOnlyList<GroupInfo> AnnotationViews { get; set; }
        public List<KeyValuePair<string, object>> TracingData { get; set; }
        public TracingLevel TracingLevel { get; set; }
        /// <summary>
        /// Creates the dictionary on first use; a repeated token overwrites the earlier value.
        /// </summary>
        public void AddCustomWatermarkToken(string token, string value)
        {
            if (this.CustomWatermarkTokens == null)
            {
                this.CustomWatermarkTokens = new Dictionary<string, string>();
            }
            this.CustomWatermarkTokens[token] = value;
        }
        /// <summary>
        /// Entries are dropped while TracingLevel is Off, so the level must be set before data is
        /// added; duplicate keys are kept, since this is a list.
        /// </summary>
        public void AddTracingData(string key, object value)
        {
            if (TracingLevel != TracingLevel.Off)
            {
                if (TracingData == null)
                {
                    TracingData = new List<KeyValuePair<string, object>>();
                }
                TracingData.Add(new KeyValuePair<string, object>(key, value));
            }
        }
        public ProcessingFlags ProcessingFlags { get; set; } = new ProcessingFlags();
    }
    public class AuthenticatedProcessingContext : BeginProcessingContext
    {
        public UserForAuthentication User { get; set; }
        public IEnumerable<string> ActiveGroups { get; set; }
        public IEnumerable<string> InactiveGroups { get; set; }
        public IEnumerable<GroupIdPermissions> AllGroupsWithPermissions { get; set; }
    }
    public class ProcessingContext : AuthenticatedProcessingContext
    {
        public AccessPolicy AccessPolicy { get; set; }
        public bool NoExpiryIsSet { get; set; }
        public ValidationContext ValidationContext { get; set; }
        public AccessPolicyLevel Acl { get; set; }
        public bool HasPermissionsOnlyFromInactiveGroups { get; set; }

        /// <summary>
        /// Write-only: assigning copies AccessPolicy and NoExpiryIsSet from the value, and a null
        /// value throws NullReferenceException.
        /// </summary>
        public CalculatedAccessPolicy CalculatedAccessPolicy
        {
            set
            {
                this.AccessPolicy = value.AccessPolicy;
                this.NoExpiryIsSet = value.NoExpiryIsSet;
            }
        }
        public System.TimeSpan ResultOfflineDuration { get; set; }
    }
}
