using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Pridabex.Windows.Data
{
    /// <summary>
    /// Converts a stored photo (the bytes of an image file) to an image, and an image back to PNG
    /// bytes for storing. No bytes give no image, and no image gives null.
    /// </summary>
    public class ImageArrayConverter : IValueConverter
    {
        private const string SinFoto = "IMGS/Iconos/ProductoSinFoto.png";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ToImage(value as byte[]);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var image = value as BitmapSource;
            if (image == null)
                return null;

            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                return stream.ToArray();
            }
        }

        internal static BitmapImage ToImage(byte[] foto)
        {
            if (foto == null || foto.Length == 0)
                return null;

            var image = new BitmapImage();
            using (var stream = new MemoryStream(foto))
            {
                image.BeginInit();
                // The bytes are read during EndInit, so the stream can be closed afterwards.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
            }
            image.Freeze();
            return image;
        }

        /// <summary>
        /// The photo, or the no-photo picture under the path prefix given (such as "/").
        /// </summary>
        internal static BitmapImage ToImageOrPlaceholder(byte[] foto, object prefijo)
        {
            return ToImage(foto) ?? new BitmapImage(new Uri((prefijo as string ?? "/") + SinFoto, UriKind.RelativeOrAbsolute));
        }
    }
}
