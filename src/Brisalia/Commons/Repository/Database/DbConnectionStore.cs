using System.Web;

namespace Brisalia.Commons.Repository.Database
{
}
