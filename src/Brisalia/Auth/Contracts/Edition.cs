/*
 * Edition values, numbered implicitly from 0 (Standard) to 3 (V1).
 */
namespace Brisalia.Auth.Contracts
{
    public enum Edition
    {
        Standard,
        Professional,
        Enterprise,
        V1
    }
}
