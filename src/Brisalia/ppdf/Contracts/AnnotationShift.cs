/*
 * Describes a page range, with an optional end page, plus direction and page count for shifting
 * annotations.
 */
namespace Brisalia.ppdf.Contracts
{
    public class AnnotationShift
    {
        public AnnotationShiftDirection Direction { get; set; }
        public int StartPage { get; set; }
        public int? EndPage { get; set; }
        public int PageCount { get; set; }
    }
}
