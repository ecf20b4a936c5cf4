using System;
using System.Drawing.Printing;
using System.Runtime.InteropServices;

namespace Pridabex.Windows.Source
{
    /// <summary>
    /// Makes the given printer the Windows default while the object lives, so print dialogs open
    /// on it, and puts the previous default back on Dispose. An empty name changes nothing.
    /// </summary>
    public class PrintOnDefaultAndRevert : IDisposable
    {
        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool SetDefaultPrinter(string name);

        private readonly string _previous;

        public PrintOnDefaultAndRevert(string printerName)
        {
            if (string.IsNullOrEmpty(printerName))
                return;

            // A new PrinterSettings starts on the current default printer.
            _previous = new PrinterSettings().PrinterName;
            SetDefaultPrinter(printerName);
        }

        public void Dispose()
        {
            if (!string.IsNullOrEmpty(_previous))
                SetDefaultPrinter(_previous);
        }
    }
}
