/*
 * Extension methods converting between strings and UTF-8 byte arrays.
 */
using System.Text;

namespace Brisalia.Commons.NetStandard2 {
	public static class EncodingUtils {
		public static byte[] ToUtf8Bytes(this string self) => Encoding.UTF8.GetBytes(self);

		public static string FromUtf8Bytes(this byte[] self) => Encoding.UTF8.GetString(self);
	}
}
