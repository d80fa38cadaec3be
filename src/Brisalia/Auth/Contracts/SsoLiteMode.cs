/*
 * SSO-lite switch; Disabled is 0 and so the default value.
 */
namespace Brisalia.Auth.Contracts
{
    public enum SsoLiteMode
    {
        Disabled,
        Enabled
    }
}
