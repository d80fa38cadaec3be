using System;

namespace Brisalia.ppdf.Contracts
{
    /// <summary>
    /// Creating a unique copy reuses DocumentForm and adds access limits. The two DoNotStore flags
    /// need opposite Download settings, so at most one can hold.
    /// </summary>
    public class DocumentCreateUnique : DocumentForm
    {
        public UniqueDocAccessOverride AccessPolicyOverride { get; set; }

        /// <summary>
        ///     Specify an request that means is expected to be downloaded. This requires the document to be
        ///     created with the Download output enabled in the Unique settings.
        /// </summary>
        public bool DoNotStoreRawFile { get; set; }

        /// <summary>
        ///     Specify an request that means is expected to be previewed. This requires the document to be
        ///     created with the Download output disabled in the Unique settings
        /// </summary>
        public bool DoNotStoreSecureFile { get; set; }

        public string Username { get; set; }
        /// <summary>
        /// A Guid here but a string in UniqueDoc and MergeUniqueDoc.
        /// </summary>
        public Guid? UniqueDocCopyId { get; set; }

        public bool UseRegularDrmPolicy { get; set; }
    }
}
