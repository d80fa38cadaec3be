/*
 * Folder record with a Guid id, an external key, an optional parent folder, and portal display
 * settings such as name, image and colors.
 */
using Brisalia.Commons.Security;
using System;

namespace Brisalia.ppdf.Contracts
{
    public class Folder
    {
        public Guid Id { get; set; }

        public string ExternalKey { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Null means no parent folder is set.
        /// </summary>
        public Guid? ParentFolderId { get; set; }

        /// <summary>
        /// Nullable, so an unknown value can be told apart from false.
        /// </summary>
        public bool? HasSubFolder { get; set; }

        public virtual string CustomField { get; set; }

        /// the following properties are added to support folder customization options on the portal view
        public string DescriptionSection { get; set; }

        public string PortalFolderName { get; set; }

        /// <summary>
        /// UsePortalImage and UseFolderSpecificColors are stored apart from the values they pair
        /// with, so an image or colors can be held while their flag is false.
        /// </summary>
        public bool UsePortalImage { get; set; }

        public string PortalImage { get; set; }

        public string PortalBackgroundColor { get; set; }

        public string PortalTextColor { get; set; }

        public bool UseFolderSpecificColors { get; set; }

        public string FolderIdPath { get; set; }

    }
}
