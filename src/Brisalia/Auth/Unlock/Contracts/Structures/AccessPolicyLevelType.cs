namespace Brisalia.Auth.Unlock.Contracts.Structures
{
    /// <summary>
    /// Where in the content tree an access policy level applies.
    /// </summary>
    public enum AccessPolicyLevelType
    {
        /// <summary>
        /// Folder is zero, so an unset field of this type reads as Folder.
        /// </summary>
        Folder,
        Document,
        Version
    }
}
