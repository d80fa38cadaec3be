/*
 * Returns the parsed Guid, or null when the string is null or not a valid Guid.
 */
using System;

namespace Brisalia.Commons.Config
{
	public static class NullableGuidParser
	{
		public static Guid? Parse(string strGuid)
		{
			Guid result;
			if (Guid.TryParse(strGuid, out result))
			{
				return result;
			}
			return null;
		}
	}
}
