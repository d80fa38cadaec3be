/*
 * Three print permission levels with explicit values, from none (0) to high resolution (2).
 */
namespace Brisalia.Auth.Contracts 
{
    public enum PrintTypes
    {
        NotAllowed = 0,
        LowResolutionOnly = 1,
        HighResolution = 2,
    }
}
