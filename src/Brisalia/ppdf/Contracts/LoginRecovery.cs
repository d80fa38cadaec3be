/*
 * Request that carries only the username whose login is to be recovered.
 */
namespace Brisalia.ppdf.Contracts
{
    public class LoginRecovery
    {
        public string Username { get; set; }
    }
}
