using ixsaNex.Pridabex.Data.Entities;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Pridabex.Windows.Data
{
    /// <summary>
    /// The photo of a family (CategoriaRow) or subfamily (ClaseRow), or the no-photo picture under
    /// the path prefix given as parameter.
    /// </summary>
    public class CategoriaFotoConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ImageArrayConverter.ToImageOrPlaceholder((value as CategoriaRow)?.Foto ?? (value as ClaseRow)?.Foto, parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
