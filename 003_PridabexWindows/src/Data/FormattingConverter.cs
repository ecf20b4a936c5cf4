using System;
using System.Globalization;
using System.Windows.Data;

namespace Pridabex.Windows.Data
{
    /// <summary>
    /// Formats the value with the composite format given as parameter, such as "{0:C}", in the
    /// culture given. Without a format the value's own text is returned.
    /// </summary>
    public class FormattingConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var formato = parameter as string;
            return string.IsNullOrEmpty(formato) ? System.Convert.ToString(value, culture) : string.Format(culture, formato, value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
