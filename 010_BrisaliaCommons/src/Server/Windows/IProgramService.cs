namespace Brisalia.Commons.Windows
{
}
