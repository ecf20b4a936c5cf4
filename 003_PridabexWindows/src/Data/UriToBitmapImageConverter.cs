/*
 * Turns an absolute URI string into a BitmapImage that is read in full at conversion time. When
 * the value is not a usable URI, or it decodes to zero size, it falls back to the application
 * resource named by the converter parameter, and to an empty image if that also fails.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Pridabex.Windows.Data
{
    public class UriToBitmapImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var imageSource = new BitmapImage();

            // A null value gives an empty image without trying the fallback.
            if (value != null)
                try
                {
                    imageSource.BeginInit();
                    // OnLoad decodes during EndInit, and IgnoreImageCache rereads the source
                    // rather than reusing an earlier cached decode.
                    imageSource.CacheOption = BitmapCacheOption.OnLoad;
                    imageSource.CreateOptions = BitmapCreateOptions.IgnoreImageCache;

                    try
                    {
                        // A non-string value becomes null here, which makes the Uri constructor
                        // throw and the outer catch use the fallback.
                        imageSource.UriSource = new Uri(value as string, UriKind.Absolute);

                        imageSource.EndInit();

                        if (imageSource.PixelHeight == 0 && imageSource.PixelWidth == 0)
                            imageSource = CreateDefault(parameter);
                    }
                    catch (UriFormatException)
                    {
                        imageSource = CreateDefault(parameter);
                    }
                }
                catch (Exception)
                {
                    imageSource = CreateDefault(parameter);
                }

            return imageSource;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        private BitmapImage CreateDefault(object parameter)
        {
            var imageSource = new BitmapImage();

            if (parameter != null)
                try
                {
                    imageSource.BeginInit();
                    imageSource.UriSource = new Uri($"pack://application:,,,/{parameter}", UriKind.Absolute);

                    imageSource.EndInit();
                }
                catch (Exception)
                {
                    imageSource = new BitmapImage();
                }

            return imageSource;
        }
    }
}
