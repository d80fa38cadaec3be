/*
 * Numbers the ways a form is submitted from 1, so 0 names nothing.
 */
namespace Brisalia.ppdf.Contracts
{
    public enum FormSubmitType
    {
        Manual = 1,
        Automatic = 2,
        Callback = 3,
        ManualTwoFa = 4
    }
}
