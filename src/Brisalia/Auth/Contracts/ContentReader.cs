/*
 * Holds a reader's id and username, whether access is permitted, and the reader's groups as one
 * string.
 */
namespace Brisalia.Auth.Contracts
{
    public class ContentReader
    {
        public string Id { get; set; }
        public string Username { get; set; }
        public bool IsPermitted { get; set; }
        public string Groups { get; set; }
    }
}
