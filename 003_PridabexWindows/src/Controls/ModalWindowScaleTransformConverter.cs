using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Pridabex.Windows.Controls
{
    /// <summary>
    /// Gives a modal window the scale of the main window, which Main sets on each resize (the
    /// smaller of its width over 1280 and its height over 800).
    /// </summary>
    public class ModalWindowScaleTransformConverter : IValueConverter
    {
        public static double MIN_SCALE_TRANSFORM_SCREEN = 1;
        public static double ACTUAL_SCREEN_WIDTH;
        public static double ACTUAL_SCREEN_HEIGHT;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new ScaleTransform(MIN_SCALE_TRANSFORM_SCREEN, MIN_SCALE_TRANSFORM_SCREEN);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
