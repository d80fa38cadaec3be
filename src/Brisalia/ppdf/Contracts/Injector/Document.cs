/*
 * Groups a document's settings: its password, encryption and skip-page choices, doc code and
 * internal version id, and viewer and base URLs. It also holds the owning account and copy id, the
 * DRM option flags, the login form options and its DocumentPolicy.
 */
using System;

namespace Brisalia.ppdf.Contracts.Injector
{
	public class Document
	{
        public bool EncryptOnlyEmbeddedFiles { get; set; }
        public bool DoNotEncryptContents { get; set; }
        public string ProtectionPassword { get; set; }
		public string SkipPages { get; set; }
		public string DocCode { get; set; }
		public int InternalVersionId { get; set; }
        public string WebViewerUrl { get; set; }
        public string Title { get; set; }
        public Guid AccountId { get; set; }
        public string UniqueDocCopyId { get; set; }
        /// <summary>
        /// Nullable, so an unset value can be told apart from 0.
        /// </summary>
        public long? OptionDrmFlags { get; set; }
        public DocumentPolicy Policy { get; set; }
        public string DocBaseUrl { get; set; }
        public bool OptionFloatingLoginForm { get; set; }
        public string LoginFormFileName { get; set; }
        public bool LoginFormIsAccountSpecific { get; set; }
	    public string SecurityOptions { get; set; }
        public string ProductVersion { get; set; }
    }
}
