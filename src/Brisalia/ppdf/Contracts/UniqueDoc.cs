namespace Brisalia.ppdf.Contracts
{
    /// <summary>
    /// Request for one personalised copy of a version. DocPolicyOverride replaces the document
    /// policy, AccessPolicyOverride sets access limits, and UseRegularDrmPolicy asks for the
    /// document's own policy.
    /// </summary>
    public class UniqueDoc
    {
        /// <summary>
        ///     Externally assigned identifier of the version to Unique.
        /// </summary>
        public string DocCode { get; set; }

        public string ExternalKey { get; set; }

        /// <summary>
        ///     Optional if you wish to override the Policy assigned to this version
        /// </summary>
        public Policy DocPolicyOverride { get; set; }

        /// <summary>
        ///     An partner assigned identifier for this Unique document that can be used to
        ///     simplify workflow requests that require access to this file.
        /// </summary>
        public string UniqueDocCopyId { get; set; }

        public string Username { get; set; }


        /// <summary>
        ///     Specifies overrides for policy (instead of regular document viewing) of this one single UniqueDoc.
        /// </summary>
        public UniqueDocAccessOverride AccessPolicyOverride { get; set; }

        /// <summary>
        ///     Specifies a custom webviewerURL. Using this will use the custom webviewer flow instead of the basic flow.
        /// </summary>
        public string CustomWebViewerUrl { get; set; }

        /// <summary>
        ///     The token to be used with the custom webviewer url.
        /// </summary>
        public string CustomWebViewerToken { get; set; }

        /// <summary>
        ///     The value of the custom field on the document.
        /// </summary>
        public string CustomField { get; set; }

        /// <summary>
        /// Specifies the user defined name of the resulting unique file.
        /// </summary>
        public string ResultFileName { get; set; }

        /// <summary>
        /// Specifies if the regular Policy of the document needs to be used for unique access.
        /// </summary>
        public bool UseRegularDrmPolicy { get; set; }
    }
}
