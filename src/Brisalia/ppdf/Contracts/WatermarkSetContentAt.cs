/*
 * Defines four named timing values with explicit integer codes 0 through 3.
 */
namespace Brisalia.ppdf.Contracts
{
    public enum WatermarkSetContentAt
    {
        DocumentUnlockTime = 0,
        DocumentUnlockTimeSocial = 1,
        LegacyDocumentProcessingTime = 2,
        DocumentProcessingTime = 3,
    }
}
