/*
 * Maps each listed ValidationCode to a one-sentence description of a validation outcome. The
 * outcomes cover login attempts, DRM policy limits, country and IP rules, expiry, subscriptions,
 * permissions, content state and screenshots.
 */
using System.Collections.Generic;

namespace Brisalia.Auth.Contracts
{
    public class AuthConstants
    {
        /// <summary>
        /// A static readonly field fixes the reference, not the contents. A code missing from this
        /// table makes the indexer throw KeyNotFoundException, while TryGetValue lets a caller fall
        /// back. A duplicate code in the initializer throws when the class is first used.
        /// </summary>
        public static readonly Dictionary<ValidationCode, string> ERROR_CODE_DESCRIPTIONS = new Dictionary<ValidationCode, string>
        {
            {ValidationCode.CODE_7UD, "The user had too many login attempts." },
            {ValidationCode.CODE_BW5, "The user tried to login with an incorrect password." },
            {ValidationCode.CODE_DVC3, "The user has exceeded the account limit that is set in the associated DRM policy." },
            {ValidationCode.CODE_VC3, "The user has exceeded the device limit that is set in the associated DRM policy."},
            {ValidationCode.CODE_VF3, "The user has exceeded the concurrent users limit that is set in the associated DRM policy." },
            {ValidationCode.CODE_DOVC3, "The user has exceeded the open limit that is set in the associated DRM policy." },
            {ValidationCode.CODE_DPVC3, "The user has exceeded the print limit that is set in the associated DRM policy." },
            {ValidationCode.CODE_RC7, "The user is in a blocked country that is set in the associated DRM policy." },
            {ValidationCode.CODE_RC8, "The user is in an un-permitted country that is set in the associated DRM policy." },
            {ValidationCode.CODE_IPVC3, "The user is using an un-permitted IP address that is set in the associated DRM policy." },
            {ValidationCode.CODE_QE2, "The content expired."},
            {ValidationCode.CODE_RQE2, "The content expired after first unlock." },
            {ValidationCode.CODE_QW1, "The user’s subscription has not started or has expired." },
            {ValidationCode.CODE_W29, "The user does not have permission to access the content." },
            {ValidationCode.CODE_4K3 , "The user has incorrect permissions to the content." },
            {ValidationCode.CODE_PS1 , "The user took a screenshot of the content." },
            {ValidationCode.CODE_3YQ , "The user does not exist." },
            {ValidationCode.CODE_2P3 , "The content is inactive." },
            {ValidationCode.CODE_QS2 , "The content is not available." },
            {ValidationCode.CODE_2P4 , "The content is restricted." },
            {ValidationCode.CODE_4U9 , "Access denied due to security policy." },
            {ValidationCode.CODE_4AP , "Action prohibited by policy." },
            {ValidationCode.CODE_VP3 , "The user has exceeded the permitted view limit." },



        };
    }
}
