/*
 * Defines two named document policy values, coded 0 and 1.
 */
namespace Brisalia.ppdf.Contracts.Injector
{
    public enum DocumentPolicyType
    {
        FullDrm = 0,
        SocialDrm = 1
    }
}
