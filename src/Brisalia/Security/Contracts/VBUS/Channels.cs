/*
 * Defines a path prefix string for app-state channels; the attribute makes compilers warn wherever
 * the class is used.
 */
namespace Brisalia.Security.Contracts.VBUS
{
	[System.Obsolete("Use VBusInterfaceGenerator isntead, this should be used only for channels communicating ONLY outside c# scope")]
	public class Channels
	{
		public const string AppStateChannelBase = "/app-state/";
	}
}
