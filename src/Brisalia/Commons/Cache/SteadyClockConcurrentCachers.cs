using Brisalia.Commons.SteadyClock;

namespace Brisalia.Commons.Cache
{
}
