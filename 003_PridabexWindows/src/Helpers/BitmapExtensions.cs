using System;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace Pridabex.Windows.Helpers
{
    public static class BitmapExtensions
    {
        /// <summary>
        /// A frozen WPF copy of the bitmap, so the bitmap may be disposed afterwards.
        /// </summary>
        public static BitmapSource ToBitmapSource(this Bitmap bitmap)
        {
            IntPtr hBitmap = bitmap.GetHbitmap();
            try
            {
                BitmapSource source = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                source.Freeze();
                return source;
            }
            finally
            {
                Controls.NativeMethods.DeleteObject(hBitmap);
            }
        }
    }
}
