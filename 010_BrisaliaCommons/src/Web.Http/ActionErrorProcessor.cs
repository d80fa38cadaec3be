using System.Net.Http;
using System.Net.Http.Formatting;
using System.Security.Principal;
using System.Web;
using System.Web.Http.Filters;
using System.Web.Http.Results;

namespace Brisalia.Commons.Web
{
}
