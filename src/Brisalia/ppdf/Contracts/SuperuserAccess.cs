namespace Brisalia.ppdf.Contracts
{
    /// <summary>
    /// Represents superuser access levels for staff users
    /// </summary>
    public enum SuperuserAccess
    {
        /// <summary>
        /// Full edit access for documents/reports (no changes to any other sections)
        /// </summary>
        Full,
        /// <summary>
        /// Read only access for documents/reports (no changes to any other sections)
        /// </summary>
        ReadOnly,

        /// <summary>
        /// No access for documents/report
        /// </summary>
        Block
    }
}
