namespace Brisalia.Commons.IO
{
}
