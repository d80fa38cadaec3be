/*
 * A property's key, label and whether it is required.
 */
namespace Brisalia.Commons.Database
{
    public class Property
    {
        public string Key { get; set; }
        public string Label { get; set; }
        public bool IsRequired { get; set; }
    }
}
