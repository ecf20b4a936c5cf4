using System;
using System.Globalization;
using System.Windows.Data;

namespace Pridabex.Windows.Data
{
    /// <summary>
    /// A duration stored as a time of day on a fixed date (TiempoMedio, TiempoTransicion) shown
    /// in a TimeSpanUpDown; back, a zero span is null and any other is that time on 2000-01-01,
    /// as EditBaseController saves it.
    /// </summary>
    public class TimeOfDayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is DateTime ? ((DateTime)value).TimeOfDay : TimeSpan.Zero;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var span = value is TimeSpan ? (TimeSpan)value : TimeSpan.Zero;
            return span == TimeSpan.Zero ? (DateTime?)null : new DateTime(2000, 1, 1).Add(span);
        }
    }
}
