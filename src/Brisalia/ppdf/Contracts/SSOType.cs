/*
 * Names SSO kinds; Default is 0, and the members are numbered by position.
 */
namespace Brisalia.ppdf.Contracts
{
    public enum SSOType
    {
        Default,
        OAuth,
        None,
        SAML
    }
}
