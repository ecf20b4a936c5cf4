using System;
using System.Globalization;

namespace Pridabex.Windows.Extensions
{
    /// <summary>
    /// GetThis gives the first day (00:00) of the period holding a date and GetEndDate its last
    /// instant.
    /// </summary>
    public static class DateTimeExtensions
    {
        public static DateTime GetFirstDateFortnight(this DateTime date)
        {
            return date.StartOfFortnight();
        }

        public static DateTime GetEndDateFortnight(this DateTime date)
        {
            return date.EndOfFortnight();
        }

        public static DateTime GetThisMonth(this DateTime date)
        {
            return date.StartOfMonth();
        }

        public static DateTime GetEndDateOfMonth(this DateTime date)
        {
            return date.EndOfMonth();
        }

        public static DateTime GetThisQuarter(this DateTime date)
        {
            return date.StartOfQuarter();
        }

        public static DateTime GetEndDateQuarter(this DateTime date)
        {
            return date.EndOfQuarter();
        }

        public static DateTime GetThisYear(this DateTime date)
        {
            return date.StartOfYear();
        }

        public static DateTime GetEndDateOfYear(this DateTime date)
        {
            return date.EndOfYear();
        }

        /// <summary>
        /// Date and time as shown to the user, e.g. "lunes, 3 de marzo de 2025 9:30".
        /// </summary>
        public static string ToDisplayText(this DateTime date)
        {
            return date.ToString("f", CultureInfo.CurrentCulture);
        }
    }
}
