/*
 * Marks a document as active or inactive; Active is 0, the default.
 */
namespace Brisalia.ppdf.Contracts
{
    public enum DocumentStatus
    {
        Active,
        Inactive
    }
}
