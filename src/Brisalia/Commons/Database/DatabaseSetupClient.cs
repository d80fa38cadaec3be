using Brisalia.Commons.Config;
using Brisalia.Commons.Windows;

namespace Brisalia.Commons.Database
{
}
