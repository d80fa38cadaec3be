/*
 * Session-creation request that MessagePack serializes by Key index rather than by property name.
 */
using MessagePack;

namespace SessionService.Contracts
{
	[MessagePackObject]
	public class CreateSessionRequest
	{
		[Key(0)] public System.Uri Referrer { get; set; }
		/// <summary>
		/// Nullable, so it may be left unset.
		/// </summary>
		[Key(1)] public System.Guid? AccountId { get; set; }
		[Key(2)] public int StaffUserId { get; set; }
		[Key(3)] public string ApplicationId { get; set; }
		[Key(4)] public System.Guid DeviceId { get; set; }
	}
}
