/*
 * Wraps one read-only suffix string, stored as passed, with no null or empty check.
 */
namespace Brisalia.Commons.VBUS.Api
{
    public class ChannelSuffix
    {
        public ChannelSuffix(string suffix)
        {
            Suffix = suffix;
        }

        public string Suffix { get; }
    }
}
