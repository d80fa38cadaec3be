/*
 * Plain data holder carrying a single string Body, with no behavior.
 */
namespace Brisalia.Auth.Contracts
{
    public class Feedback
    {
        public string Body { get; set; }
    }
}
