/*
 * Lazily created singleton holding two WPF logos. The built-in splash logo is converted when
 * Current is first read. The external logo stays null until InitExternalLogo successfully loads a
 * "Logo" resource through AssemblyLoader.
 */
using Pridabex.Windows.Helpers;
using Pridabex.Windows.Properties;
using System.Drawing;
using System.Windows.Media.Imaging;

namespace Pridabex.Windows.Source
{
    class LogoManager
    {
        private static LogoManager _current;

        private BitmapSource _logoExterno;
        private BitmapSource _logoPridabex;

        public static LogoManager Current
        {
            get
            {
                if (_current == null)
                {
                    _current = new LogoManager();
                    _current.Init();
                }

                return _current;
            }
        }

        public BitmapSource LogoPridabex
        {
            get { return _logoPridabex; }
        }

        public BitmapSource LogoExterno
        {
            get { return _logoExterno; }
        }

        private void Init()
        {
            // The GDI bitmap is disposed right after conversion, and only the BitmapSource is
            // kept.
            using (Bitmap bitmap = Resources.LogoSplash)
                _logoPridabex = bitmap.ToBitmapSource();
        }

        public void InitExternalLogo()
        {
            Bitmap bitmap = null;
            try
            {
                AssemblyLoader loader = new AssemblyLoader().Run();

                // A missing resource or a failed cast throws; the empty catch swallows it, leaves
                // bitmap null and keeps any earlier external logo.
                bitmap = (Bitmap)loader.GetResource("Logo");
            }
            catch { }

            if (bitmap != null)
            {
                _logoExterno = bitmap.ToBitmapSource();
                bitmap.Dispose();
            }
        }
    }
}
