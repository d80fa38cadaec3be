/*
 * Defines three named print values with explicit codes 0 through 2.
 */
namespace Brisalia.ppdf.Contracts.Injector
{
    public enum PrintType
    {
        NotAllowed = 0,
        LowResolutionOnly = 1,
        HighResolution = 2,
    }
}
