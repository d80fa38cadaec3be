/*
 * Tracks unique copy generation as in progress, done or failed.
 */
namespace Brisalia.ppdf.Contracts
{
    public enum UniqueGenerationStatus
    {
        InProgress,
        Done,
        Failed
    }
}
