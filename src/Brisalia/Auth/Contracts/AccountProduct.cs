/*
 * Holds what an account's product tier grants: the edition, a flags value of features, the names
 * of enabled DRM policy levels and the annotation sharing mode. The constructor sets every
 * property once, and they have no setters. Callers query the object through
 * IsDrmPolicyLevelEnabled and HasFeature. GetAccountEditionByTypeKey maps a type key string to an
 * Edition.
 */
using MessagePack;
using System;
using System.Collections.Generic;
using System.Linq;
using Brisalia.Commons.Web.Contracts;
using Brisalia.ppdf.Contracts;

namespace Brisalia.Auth.Contracts
{
    [MessagePackObject]
    public class AccountProduct
    {
        [Key(0)]
        public Edition ProductEdition { get; }

        [Key(1)]
        public AccountFeature AccountFeatures { get; }

        [Key(2)]
        public List<string> DrmPolicyLevels { get; }

        [Key(3)]
        public AnnotationSharingType AnnotationSharingType { get; }

        public AccountProduct(Edition edition, AccountFeature accountFeatures, List<string> drmPolicyLevels, AnnotationSharingType annotationSharingType = AnnotationSharingType.Off)
        {
            ProductEdition = edition;
            DrmPolicyLevels = drmPolicyLevels;
            AccountFeatures = accountFeatures;
            AnnotationSharingType = annotationSharingType;
        }

        public bool IsDrmPolicyLevelEnabled(DrmPolicyLevel level)
        {
            // Compares the enum's name with the stored strings and ignores case. It throws if
            // DrmPolicyLevels is null, because the constructor stores whatever list it receives.
            return DrmPolicyLevels.Contains(level.ToString(), StringComparer.InvariantCultureIgnoreCase);
        }

        public bool HasFeature(AccountFeature feature)
        {
            // Returns true when any bit of feature is set. For a combined value A | B, having only
            // A is enough.
            return (AccountFeatures & feature) != 0;
        }

        /// <summary>
        /// Matching is exact and case-sensitive. Any other key, including null or "Pro", falls
        /// through to Standard.
        /// </summary>
        public static Edition GetAccountEditionByTypeKey(string accountTypeKey)
        {
            switch (accountTypeKey)
            {
                case "ent":
                case "enterprise":
                    return Edition.Enterprise;
                case "pro":
                case "professional":
                    return Edition.Professional;
                case "v1":
                case "brisaliaOne":
                    return Edition.V1;
                default:
                    return Edition.Standard;
            }
        }
    }
}
