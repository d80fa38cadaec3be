/*
 * Username-based session request, serialized by MessagePack with keys 0 and 1.
 */
using MessagePack;

namespace SessionService.Contracts
{
	[MessagePackObject]
	public class DirectSessionRequest
	{
		[Key(0)] public string Username { get; set; }
		[Key(1)] public string ApplicationId { get; set; }
	}
}
