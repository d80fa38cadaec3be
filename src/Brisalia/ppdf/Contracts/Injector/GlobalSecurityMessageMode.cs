/*
 * Defines four message modes, with the same names and codes as AcroJsGosBehaviourType.
 */
namespace Brisalia.ppdf.Contracts.Injector
{
    public enum GlobalSecurityMessageMode
    {
        PromptAndCloseDocument = 0,
        PromptOnly = 1,
        NoPromptAndNoClose = 2,
        PromptOnce = 3
    }
}
