/*
 * Adds nothing to the NetStandard2 IPropertiesProvider; it only names it in this namespace.
 */
namespace Brisalia.Commons.Config
{
    public interface IPropertiesProvider : NetStandard2.Config.IPropertiesProvider
    {
    }
}
