/*
 * Lists file format categories numbered from 1, so 0 matches no member.
 */
namespace Brisalia.ppdf.Contracts
{
    public enum FileFormatType
    {
        std = 1,
        vid,
        img,
        aud,
        nsp,
        oth
    }
}
