/*
 * Carries document data between layers. Document is the stored record, adding versioning, DRM,
 * policy, folder and processing switches on top of DocumentBase's identity, timestamps and status.
 * DocumentForm holds the fields a caller fills in for a document. It keeps protection choices as
 * free text in ProtectionOption, and its Protection property parses that text into
 * ProtectionOption flags and writes flags back as text. DocumentDialogUpdate adds nothing to the
 * form, and WizardCreate adds a full Policy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using MessagePack;

namespace Brisalia.ppdf.Contracts
{
    public class Document : DocumentBase
    {
        /// <summary>
        /// A new Document reports Version "5.3", which only this class can set, and starts with
        /// version notification turned on.
        /// </summary>
        public Document()
        {
            Version = "5.3";
            EnableVersionNotification = true;
        }

        public int InternalId { get; set; }
        public string Version { get; private set; }
        public int? VersionCount { get; set; }
        public Guid? MostRecentActiveVersionId { get; set; }
        public bool EnableVersionNotification { get; set; }
        public bool OptionFloatingLoginForm { get; set; }
        public string DocBaseUrl { get; set; }
        public long? OptionDrmFlags { get; set; }
        public Guid AccountId { get; set; }
        public string EipUrl { get; set; }
        
        public Guid? FolderId { get; set; }
        public string FolderIdPath { get; set; }
        public string Title { get; set; }
        [Obsolete]
        public string FileName { get; set; }
        public int YearCreated { get; set; }
        public Guid? PolicyId { get; set; }
        public string CustomField { get; set; }
        public Policy Policy { get; set; }
        public bool WebViewerDocEncryptionEnabled { get; set; }
        public bool AllowUserDefinedWebViewerEncryptionPassword { get; set; }

        public bool SkipWebViewerProcessing { get; set; }

        public bool SkipPpdfProcessing { get; set; }

        public bool StoreOnly { get; set; }

        public List<string> Tags { get; set; }

        /// <summary>
        /// Document type (source format type)
        /// </summary>
        public FileFormatType Type { get; set; }
    }

    public class DocumentBase
    {
        [Required]
        public Guid Id { get; set; }
        public string ExternalKey { get; set; }
        [Required]
        public DateTime? CreatedOn { get; set; }
        public DateTime? LastUpdatedOn { get; set; }
        public string Status { get; set; }
    }

    public class DocumentForm
    {
        public Guid? Id { get; set; }
        public Guid? PolicyId { get; set; }
        public Guid? FolderId { get; set; }
        public string Title { get; set; }
        public string FileName { get; set; }
        public string SkipPages { get; set; }
        public string ExternalKey { get; set; }
        public string VersionName { get; set; }
        public bool EnableVersionNotification { get; set; }
        /// <summary>
        /// JsonIgnore keeps this password out of Newtonsoft JSON in both directions, so it cannot
        /// arrive through a JSON body.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string WebViewerEncryptionPassword { get; set; }
        public List<string> Tags { get; set; }
        /// <summary>
        /// Version ID used in add as previous for versioning (aka rollup, supersede, revision)
        /// </summary>
        public Guid? ReferenceVersionId { get; set; }
        /// <summary>
        /// PrevVersionId is an alias: reading or writing it uses ReferenceVersionId, so both names
        /// hold one value.
        /// </summary>
        public Guid? PrevVersionId { get => ReferenceVersionId; set => ReferenceVersionId = value; }
        public string ProtectionPassword { get; set; }
        public bool AsyncAPI { get; set; }
        public bool ResetThumbnail { get; set; }
        public string ProtectionOption { get; set; }

        /// <summary>
        /// Null or empty text yields All. Otherwise the text is split on spaces, commas and
        /// semicolons, and each piece is parsed case-insensitively with Enum.TryParse. Pieces that
        /// fail to parse, including empty ones from doubled separators, are skipped, and every
        /// match is ORed onto All. Example: "storeonly, skipPpdfProcessing" gives All | StoreOnly |
        /// SkipPpdfProcessing, and the StoreOnly check then adds SkipWebViewerProcessing.
        /// </summary>
        public ProtectionOption Protection
        {
            get
            {
                if (string.IsNullOrEmpty(ProtectionOption))
                {
                    return ppdf.Contracts.ProtectionOption.All;
                }

                var sum = ppdf.Contracts.ProtectionOption.All;
                var options = ProtectionOption.Split(new char[] { ' ', ',', ';' });
                foreach (var option in options)
                {
                    ppdf.Contracts.ProtectionOption opt;
                    if (Enum.TryParse(option, true, out opt))
                    {
                        sum = sum | opt;
                    }

                }
                // StoreOnly implies skipping both processing stages, so both skip flags are forced
                // on.
                if ((sum & ppdf.Contracts.ProtectionOption.StoreOnly) != 0)
                {
                    sum = sum | ppdf.Contracts.ProtectionOption.SkipPpdfProcessing;
                    sum = sum | ppdf.Contracts.ProtectionOption.SkipWebViewerProcessing;
                }
                return sum;
            }
            // The setter writes only the names it knows. StoreOnly wins and stores just
            // "StoreOnly". Otherwise the two skip flags are joined with a comma, and when neither
            // is present the text becomes "All". Other flags are dropped. Example: setting
            // SkipWebViewerProcessing stores "SkipWebViewerProcessing", which reads back as All |
            // SkipWebViewerProcessing.
            set
            {
                if ((value & ppdf.Contracts.ProtectionOption.StoreOnly) != 0)
                {
                    ProtectionOption = Enum.GetName(typeof(ppdf.Contracts.ProtectionOption), ppdf.Contracts.ProtectionOption.StoreOnly);
                    return;
                }

                var sb = new System.Text.StringBuilder();

                if ((value & ppdf.Contracts.ProtectionOption.SkipPpdfProcessing) != 0)
                {
                    sb.Append(Enum.GetName(typeof(ppdf.Contracts.ProtectionOption), ppdf.Contracts.ProtectionOption.SkipPpdfProcessing));
                }
                if ((value & ppdf.Contracts.ProtectionOption.SkipWebViewerProcessing) != 0)
                {
                    if (sb.Length > 0) { sb.Append(','); }
                    sb.Append(Enum.GetName(typeof(ppdf.Contracts.ProtectionOption), ppdf.Contracts.ProtectionOption.SkipWebViewerProcessing));
                }
                if (sb.Length == 0)
                {
                    ProtectionOption = Enum.GetName(typeof(ppdf.Contracts.ProtectionOption), ppdf.Contracts.ProtectionOption.All);
                    return;
                }

                ProtectionOption = sb.ToString();
            }
        }

        public List<AnnotationShift> AnnotationShifts { get; set; }
    }

    /// <summary>
    /// This adds no members; it is a separate type name over DocumentForm.
    /// </summary>
    public class DocumentDialogUpdate : DocumentForm
    {
    }

    public class WizardCreate : DocumentForm
    {
        public Policy Policy { get; set; }
    }
}
