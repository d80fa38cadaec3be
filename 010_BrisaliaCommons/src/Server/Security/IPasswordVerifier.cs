namespace Brisalia.Commons.Security
{
}
