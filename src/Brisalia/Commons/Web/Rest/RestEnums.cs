/*
 * Precision levels for date ranges, numbered from 1, and ascending or descending sort order.
 */
namespace Brisalia.Commons.Web.Rest
{
    public enum DateRangeType
    {
        YEAR = 1,
        YEAR_MONTH = 2,
        YEAR_MONTH_DAY = 3,
        YEAR_MONTH_DAY_RANGE = 4
    }

    public enum SortDirection { Ascending, Descending };
}
