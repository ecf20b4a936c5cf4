using System;
using System.Runtime.InteropServices;

namespace Pridabex.Windows.Controls
{
    internal static class NativeMethods
    {
        /// <summary>
        /// Frees a GDI object, such as the bitmap handle made for a BitmapSource.
        /// </summary>
        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool DeleteObject(IntPtr hObject);
    }
}
