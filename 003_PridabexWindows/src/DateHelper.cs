using System;
using System.Globalization;

namespace Pridabex.Windows
{
    /// <summary>
    /// Period bounds of a date: StartOf gives the first day of its period at 00:00, EndOf the last
    /// instant of that period (its last day at 23:59:59.999). Weeks start on the culture's first
    /// day; fortnights are the 1st-15th and the 16th-end of month; Quarter and Trimestre are the
    /// same calendar quarter.
    /// </summary>
    public static class DateHelper
    {
        public static DateTime EndOfDay(this DateTime date)
        {
            return date.Date.AddDays(1).AddMilliseconds(-1);
        }

        public static DateTime EndTheDay(this DateTime date)
        {
            return date.EndOfDay();
        }

        /// <summary>
        /// Adds the time of day that makes a date inclusive as an end bound.
        /// </summary>
        public static DateTime AddTime(this DateTime date)
        {
            return date.EndOfDay();
        }

        public static DateTime StartOfWeek(this DateTime date)
        {
            int diff = (7 + (date.DayOfWeek - CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek)) % 7;
            return date.Date.AddDays(-diff);
        }

        public static DateTime EndOfWeek(this DateTime date)
        {
            return date.StartOfWeek().AddDays(6).EndOfDay();
        }

        public static DateTime StartOfFortnight(this DateTime date)
        {
            return new DateTime(date.Year, date.Month, date.Day <= 15 ? 1 : 16);
        }

        public static DateTime EndOfFortnight(this DateTime date)
        {
            return date.Day <= 15 ? new DateTime(date.Year, date.Month, 15).EndOfDay() : date.EndOfMonth();
        }

        public static DateTime StartOfMonth(this DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1);
        }

        public static DateTime EndOfMonth(this DateTime date)
        {
            return date.StartOfMonth().AddMonths(1).AddMilliseconds(-1);
        }

        public static DateTime StartOfQuarter(this DateTime date)
        {
            return new DateTime(date.Year, (date.Month - 1) / 3 * 3 + 1, 1);
        }

        public static DateTime EndOfQuarter(this DateTime date)
        {
            return date.StartOfQuarter().AddMonths(3).AddMilliseconds(-1);
        }

        public static DateTime StartOfTrimestre(this DateTime date)
        {
            return date.StartOfQuarter();
        }

        public static DateTime EndOfTrimestre(this DateTime date)
        {
            return date.EndOfQuarter();
        }

        public static DateTime StartOfYear(this DateTime date)
        {
            return new DateTime(date.Year, 1, 1);
        }

        public static DateTime EndOfYear(this DateTime date)
        {
            return date.StartOfYear().AddYears(1).AddMilliseconds(-1);
        }
    }
}
