using System;
using System.Globalization;
using System.Windows.Data;

namespace Pridabex.Windows.Data
{
    /// <summary>
    /// A client's Puntuacion (0 to 10) shown as stars of the rating control (0 to 5): two points
    /// a star, as in the rating search list (10 is five stars).
    /// </summary>
    public class PuntuacionRatingConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? (double?)null : System.Convert.ToDouble(value) / 2;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? (int?)null : (int)Math.Round(System.Convert.ToDouble(value) * 2);
        }
    }
}
