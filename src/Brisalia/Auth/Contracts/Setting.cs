/*
 * A single key-value pair of strings, with no validation or behavior.
 */
namespace Brisalia.Auth.Contracts
{
    public class Setting
    {
        public string Key   { get; set; }

        public string Value { get; set; }
    }
}
