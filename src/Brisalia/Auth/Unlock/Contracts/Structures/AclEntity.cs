namespace Brisalia.Auth.Unlock.Contracts.Structures
{
    /// <summary>
    /// Who an ACL row gives a policy to.
    /// </summary>
    public enum AclEntity
    {
        /// <summary>
        /// User is zero, so an unset AclRow.Type means User.
        /// </summary>
        User,
        Group
    }
}
