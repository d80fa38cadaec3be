/*
 * Enumerates three modes that pair showing a prompt with closing the document, valued 0 to 2.
 */
namespace Brisalia.Auth.Contracts
{
    public enum GlobalSecurityMessageMode
    {
        PromptAndCloseDocument = 0,

        PromptOnly = 1,
        
        NoPromptAndNoClose = 2
    }
}
