/*
 * Chooses whether a security message prompts, and whether it closes the document.
 */
namespace Brisalia.ppdf.Contracts
{
    public enum GlobalSecurityMessageMode
    {
        PromptAndCloseDocument = 0,
        PromptOnly,
        NoPromptAndNoClose,
        PromptOnce
    }
}
