using System;

namespace Pridabex.Windows
{
    /// <summary>
    /// First day (00:00) and last instant of the period holding a date; callable as
    /// DateUtils.FirstDayOfMonth(date) or date.FirstDayOfMonth().
    /// </summary>
    public static class DateUtils
    {
        public static DateTime FirstDayOfWeek(this DateTime date)
        {
            return date.StartOfWeek();
        }

        public static DateTime LastDayOfWeek(this DateTime date)
        {
            return date.EndOfWeek();
        }

        public static DateTime FirstDayOfFortnight(this DateTime date)
        {
            return date.StartOfFortnight();
        }

        public static DateTime LastDayOfFortnight(this DateTime date)
        {
            return date.EndOfFortnight();
        }

        public static DateTime FirstDayOfMonth(this DateTime date)
        {
            return date.StartOfMonth();
        }

        public static DateTime LastDayOfMonth(this DateTime date)
        {
            return date.EndOfMonth();
        }

        public static DateTime FirstDayOfQuarter(this DateTime date)
        {
            return date.StartOfQuarter();
        }

        public static DateTime LastDayOfQuarter(this DateTime date)
        {
            return date.EndOfQuarter();
        }

        public static DateTime LastDayOfTrimestre(this DateTime date)
        {
            return date.EndOfQuarter();
        }

        public static DateTime FirstDayOfYear(this DateTime date)
        {
            return date.StartOfYear();
        }

        public static DateTime LastDayOfYear(this DateTime date)
        {
            return date.EndOfYear();
        }

        public static DateTime LastHour(this DateTime date)
        {
            return date.EndOfDay();
        }

        /// <summary>
        /// The date itself, or today when the date is later than today.
        /// </summary>
        public static DateTime NotAfterToday(this DateTime date)
        {
            return date > DateTime.Today ? DateTime.Today : date;
        }
    }

    /// <summary>
    /// Calendar quarters by number, 1 to 4.
    /// </summary>
    public static class DateUtilities
    {
        public static int GetQuarter(int month)
        {
            return (month - 1) / 3 + 1;
        }

        public static DateTime GetStartOfQuarter(int year, int quarter)
        {
            return new DateTime(year, (quarter - 1) * 3 + 1, 1);
        }

        public static DateTime GetEndOfQuarter(int year, int quarter)
        {
            return GetStartOfQuarter(year, quarter).EndOfQuarter();
        }
    }

    public static class DateTimeHelper
    {
        /// <summary>
        /// End bound of a range that ends on the given day: that day's last instant.
        /// </summary>
        public static DateTime EndOfRange(DateTime date)
        {
            return date.EndOfDay();
        }
    }

    /// <summary>
    /// Calendar-day comparisons for the diary controls, ignoring the time of day.
    /// </summary>
    public static class DiaryDateHelper
    {
        public static bool AreSameYearMonthDay(DateTime first, DateTime second)
        {
            return first.Date == second.Date;
        }

        public static int CompareYearMonthDay(DateTime first, DateTime second)
        {
            return first.Date.CompareTo(second.Date);
        }
    }

    /// <summary>
    /// Bounds of the period holding a date, as the history screens read them: the Limit
    /// methods give its first day (00:00) and the Start methods its last instant.
    /// </summary>
    public static class PeriodoHelper
    {
        public static DateTime GetFortnightLimit(this DateTime date)
        {
            return date.StartOfFortnight();
        }

        public static DateTime GetFornightStart(this DateTime date)
        {
            return date.EndOfFortnight();
        }

        public static DateTime GetMonthLimit(this DateTime date)
        {
            return date.StartOfMonth();
        }

        public static DateTime GetMonthStart(this DateTime date)
        {
            return date.EndOfMonth();
        }

        public static DateTime GetTrimestreLimit(this DateTime date)
        {
            return date.StartOfQuarter();
        }

        public static DateTime GetTrimestreStart(this DateTime date)
        {
            return date.EndOfQuarter();
        }

        public static DateTime GetYearLimit(this DateTime date)
        {
            return date.StartOfYear();
        }

        public static DateTime GetYearStart(this DateTime date)
        {
            return date.EndOfYear();
        }
    }
}
