/*
 * Holds a login and a password as two settable strings, unchecked.
 */
using Brisalia.ppdf.Contracts;

namespace Brisalia.ppdf.Client
{
  public class Credentials
  {
    public string Login { get; set; }
    public string Password { get; set; }
  }
}
