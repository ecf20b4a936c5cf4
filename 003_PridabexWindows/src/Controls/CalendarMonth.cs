using ixsaNex.Pridabex.Data.Entities;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Pridabex.Windows.Controls
{
    /// <summary>
    /// One month of the year view: six weeks of days starting on the culture's first weekday, with
    /// the days of the neighbouring months marked as other month (and other year when they fall
    /// outside Year). The days of Year carry their stored schedule.
    /// </summary>
    public class CalendarMonth
    {
        public CalendarMonth(int year, int month)
        {
            Year = year;
            Month = month;
            Days = new List<CalendarDay>();

            // GetCalendario(year) returns one entry per day of the year, in date order.
            List<Calendario> calendario = Service.Centro.GetCalendario(year);

            DateTime first = new DateTime(year, month, 1);
            int offset = ((int)first.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + 7) % 7;
            DateTime date = first.AddDays(-offset);
            for (int i = 0; i < 42; i++, date = date.AddDays(1))
            {
                Calendario fecha = date.Year == year ? calendario[date.DayOfYear - 1] : new Calendario { Fecha = date };
                Days.Add(new CalendarDay(fecha) { IsOtherMonth = date.Month != month, IsOtherYear = date.Year != year });
            }
        }

        public int Year { get; }

        public int Month { get; }

        public string Name
        {
            get { return CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(Month); }
        }

        public List<CalendarDay> Days { get; }
    }
}
