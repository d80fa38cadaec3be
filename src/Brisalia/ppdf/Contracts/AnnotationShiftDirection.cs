/*
 * Gives the two directions, down or up, of an annotation shift.
 */
namespace Brisalia.ppdf.Contracts
{
    public enum AnnotationShiftDirection
    {
        Down,
        Up
    }
}
