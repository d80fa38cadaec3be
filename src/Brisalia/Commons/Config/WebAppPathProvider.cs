/*
 * Maps a path relative to the ASP.NET application root to a physical path; needs a current HTTP
 * request.
 */
using System.Web;

namespace Brisalia.Commons.Config
{
	public class WebAppPathProvider : IPathProvider
	{
		public string GetAbsolutePath(string relativePath)
		{
			return HttpContext.Current.Server.MapPath(path: ("~/" + relativePath)); // '~' root of ASP.NET web
		}
	}
}
