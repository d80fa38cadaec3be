/*
 * Orders print rights from not allowed to high resolution, starting at 0.
 */
namespace Brisalia.ppdf.Contracts
{
    public enum PrintTypes
    {
        NotAllowed,
        LowResolutionOnly,
        HighResolution
    }
}
