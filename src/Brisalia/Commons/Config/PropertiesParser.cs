/*
 * Exposes the NetStandard2 properties parser under this namespace, with constructors passing
 * either kind of properties provider straight to the base class.
 */
namespace Brisalia.Commons.Config
{
    public class PropertiesParser : Brisalia.Commons.NetStandard2.Config.PropertiesParser
    {
	    private readonly Brisalia.Commons.NetStandard2.Config.IPropertiesProvider _propertiesProvider;

		public PropertiesParser(IPropertiesProvider propertiesProvider) : base(propertiesProvider)
	    {
	    }

	    public PropertiesParser(NetStandard2.Config.IPropertiesProvider propertiesProvider) : base(propertiesProvider)
	    {
	    }
    }
}
