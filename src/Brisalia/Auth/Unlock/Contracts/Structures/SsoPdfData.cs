/*
 * Carries a username, user id and token as plain properties.
 */
namespace Brisalia.Auth.Unlock.Contracts.Structures
{
    public class SsoPdfData
    {
        public string UserName { get; set; }
        public string UserId { get; set; }
        public string Token { get; set; }
    }
}
