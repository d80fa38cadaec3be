/*
 * Holds page, sort and filter parameters, each as an unparsed string.
 */
namespace Brisalia.Auth.Contracts
{
    public class ExtendedFilterRequest
    {
        public string Page { get; set; }
        public string Sort { get; set; }
        public string Filter { get; set; }
    }
}
