/*
 * Loads a relative application resource by its content type: XAML is parsed into an object, and an
 * image is decoded into a BitmapImage returned as an ImageSource or wrapped in an Image control;
 * any other combination returns default(T).
 */
using System;
using System.Windows;
using System.IO;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Resources;

namespace Pridabex.Windows.Source
{
  internal static class ResourceHelper
  {
    private static T LoadResource<T>(string path)
    {
      T result = default(T);

      Uri resourceLocator = new Uri(path, UriKind.Relative);
      StreamResourceInfo info = Application.GetResourceStream(resourceLocator);

      if (info.ContentType == "application/xaml+xml")
      {
        result = (T)XamlReader.Load(info.Stream);
      }
      else if (info.ContentType.IndexOf("image") >= 0)
      {
        BitmapImage bi = new BitmapImage();

        bi.BeginInit();
        // OnLoad decodes the whole image during EndInit, which lets the resource stream be closed
        // below without losing the bitmap.
        bi.CacheOption = BitmapCacheOption.OnLoad;
        bi.StreamSource = info.Stream;
        bi.EndInit();

        if (typeof(T) == typeof(ImageSource))
        {
          result = (T)((object)bi);
        }
        else if (typeof(T) == typeof(Image))
        {
          result = (T)((object)new System.Windows.Controls.Image { Source = bi });
        }
      }

      info.Stream.Close();
      info.Stream.Dispose();

      return result;
    }
  }
}
