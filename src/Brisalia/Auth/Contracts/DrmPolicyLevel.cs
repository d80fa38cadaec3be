namespace Brisalia.Auth.Contracts
{
    /// <summary>
    /// The levels a DRM policy can be assigned at; an account product lists the enabled ones by name.
    /// </summary>
    public enum DrmPolicyLevel
    {
        /// <summary>
        /// AccountProduct compares these names as text, so renaming a member disables it for any
        /// stored names.
        /// </summary>
        Global,
        Group,
        User,
        Folder,
        Document
    }
}
