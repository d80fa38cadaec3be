/*
 * Turns comma-separated query string values into lists, pagination, sort columns and date ranges,
 * and defines the plain types they fill. ParseDateRange splits on ',' and hands each part to
 * ParseDateFromString. That method splits on '-' and picks a DateRangeType from the number of
 * pieces. DateRange.ToString turns that type back into a readable label. Malformed input surfaces
 * as the exceptions thrown by Split indexing, int/long parsing, or the explicit
 * ArgumentExceptions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Brisalia.Commons.Web.Rest
{
    public class Date
    {
        public int Year { get; set; }
        public int Month { get; set; }
        public int Day { get; set; }

        public DateTime ToDateTime()
        {
            // The DateTime constructor throws ArgumentOutOfRangeException for impossible values,
            // including a default Date whose fields are all zero.
            return new DateTime(Year, Month, Day);
        }
    }

    public class DateRange
    {
        public DateRangeType Type { get; set; }
        /// <summary>
        /// if only From date is set then it is a single date
        /// </summary>
        public Date From { get; set; }
        public Date To { get; set; }

        /// <summary>
        /// Returns user friendly string to be used in Audit Trail.
        /// 
        /// /api/v1/employees?suspendedDay=2016
        /// => '2016' if there is only year
        /// 
        /// or: 2016-10
        /// => 'Oct 2016' if there are year and month
        ///
        ///  or: 2016-10-25
        /// => 'Oct 25, 2016'
        ///
        ///  or: 2016-01-01,2017-01-02
        /// => 'Jan 1, 2016 - Jan 2, 2017'
        /// </summary>
        public override string ToString()
        {
            // Labels read only From, plus To for ranges. Month names come from the current
            // culture, so the text differs between cultures. A null From throws.
            switch (Type)
            {
                case DateRangeType.YEAR:
                    return From.Year.ToString();
                case DateRangeType.YEAR_MONTH:
                    return $"{DateTimeFormatInfo.CurrentInfo.GetAbbreviatedMonthName(From.Month)} {From.Year}";
                case DateRangeType.YEAR_MONTH_DAY:
                    return $"{DateTimeFormatInfo.CurrentInfo.GetAbbreviatedMonthName(From.Month)} {From.Day}, {From.Year}";
                case DateRangeType.YEAR_MONTH_DAY_RANGE:
                    return $"{DateTimeFormatInfo.CurrentInfo.GetAbbreviatedMonthName(From.Month)} {From.Day}, {From.Year} - {DateTimeFormatInfo.CurrentInfo.GetAbbreviatedMonthName(To.Month)} {To.Day}, {To.Year}";
            }
            // Any Type value not handled above falls through to this fixed text.
            return "DateRange";
        }
    }

    public class Pagination
    {
        public int Index { get; set; }
        public int Size { get; set; }
    }

    public static class QueryStringParsers
    {
        public static List<string> ParseStrings(string value)
        {
            // Pieces are not trimmed. An empty string yields a list with one empty entry, and a
            // null value throws.
            return value.Split(',').ToList();
        }

        public static List<long> ParseIntegers(string value)
        {
            // An empty piece, as in "1,,2", makes long.Parse throw FormatException.
            return value.Split(',').Select(v => long.Parse(v)).ToList();
        }

        /// <summary>
        /// First - Page Index (0 first page)
        /// Second - Page Size
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Pagination ParsePagination(string value)
        {
            // "0,25" gives Index 0 and Size 25. Parts beyond the second are ignored, and fewer
            // than two parts throws IndexOutOfRangeException.
            var parts = value.Split(',');
            return new Pagination
            {
                Index = int.Parse(parts[0]),
                Size = int.Parse(parts[1]),
            };
        }

        /// <summary>
        /// Parses list of SortColumn where '-' char after a column name indicates value should be sorted in
        /// SortDirection.Descending order
        /// 
        /// For example: "CreatedDate-,LastName" should be parsed into
        /// [ new SortColumn{ Id: "CreatedDate", Direction: SortDirection.Descending},
        /// new SortColumn{ Id: "LastName", Direction: SortDirection.Ascending }]
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static List<SortColumn> ParseSortColumns(string value)
        {
            var result = new List<SortColumn>();
            var objs = value.Split(',');
            foreach (var obj in objs)
            {
                var id = obj;
                var direction = SortDirection.Ascending;
                // An empty piece, for example from a trailing comma in "Name,", makes Last throw
                // InvalidOperationException. Only one trailing '-' is stripped, so "Name--" gives
                // id "Name-", descending.
                var lastChar = obj.Last();
                if (lastChar == '-')
                {
                    id = obj.Substring(0, obj.Length - 1);
                    direction = SortDirection.Descending;
                }
                result.Add(new SortColumn { Id = id, Direction = direction });
            }

            return result;
        }

        public static DateRange ParseDateRange(string value)
        {
            var result = new DateRange();
            var parts = value.Split(',');
            if (parts.Length == 1)
            {
                DateRangeType type;
                result.From = ParseDateFromString(value, out type);
                result.Type = type;
            }
            else if(parts.Length == 2)
            {
                DateRangeType type;
                result.From = ParseDateFromString(parts[0], out type);
                DateRangeType type2;
                result.To = ParseDateFromString(parts[1], out type2);
                // Only day-to-day ranges are accepted, so "2016,2017" throws. The order of From
                // and To is not checked.
                if (type == DateRangeType.YEAR_MONTH_DAY && type2 == DateRangeType.YEAR_MONTH_DAY)
                {
                    result.Type = DateRangeType.YEAR_MONTH_DAY_RANGE;
                }
                else
                {
                    throw new ArgumentException("other types of ranges are not supported");
                }
            }
            else
            {
                throw new ArgumentException("Invalid date components count");
            }

            return result;
        }

        private static Date ParseDateFromString(string value, out DateRangeType type)
        {
            // The number of '-' separated pieces decides the type: "2016-10" gives 2016/10/1 and
            // YEAR_MONTH. Month and day are not range-checked here, so "2016-13" parses and only
            // fails later in ToDateTime.
            var parts = value.Split('-');
            var date = new Date();
            switch (parts.Length)
            {
                case 1:
                    date.Year = int.Parse(parts[0]);
                    // Missing components default to 1, so ToDateTime on a YEAR or YEAR_MONTH date
                    // gives the first day of that period.
                    date.Month = 1;
                    date.Day = 1;
                    type = DateRangeType.YEAR;
                    break;
                case 2:
                    date.Year = int.Parse(parts[0]);
                    date.Month = int.Parse(parts[1]);
                    date.Day = 1;
                    type = DateRangeType.YEAR_MONTH;
                    break;
                case 3:
                    date.Year = int.Parse(parts[0]);
                    date.Month = int.Parse(parts[1]);
                    date.Day = int.Parse(parts[2]);
                    type = DateRangeType.YEAR_MONTH_DAY;
                    break;
                default:
                    throw new ArgumentException("date is not in valid format [" + value + "]");
            }
            return date;
        }
    }

    /// <summary>
    /// Used by client code to specify sorting column and direction
    /// </summary>
    public class SortColumn
    {
        public string Id { get; set; }
        public SortDirection Direction { get; set; }
    }
}
