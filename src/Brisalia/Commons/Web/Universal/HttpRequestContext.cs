using System.Web;

namespace Brisalia.Commons.Web.Universal
{
}
