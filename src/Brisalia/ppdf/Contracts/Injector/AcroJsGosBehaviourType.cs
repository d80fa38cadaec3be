/*
 * Defines four named behaviour values with explicit integer codes 0 through 3.
 */
namespace Brisalia.ppdf.Contracts.Injector
{
    public enum AcroJsGosBehaviourType
    {
        PromptAndCloseDocument = 0,
        PromptOnly = 1,
        NoPromptAndNoClose = 2,
        PromptOnce = 3
    }
}
