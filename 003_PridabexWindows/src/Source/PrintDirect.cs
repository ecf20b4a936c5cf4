using System;
using System.Runtime.InteropServices;

namespace Pridabex.Windows.Source
{
    /// <summary>
    /// Sends text to a printer as raw bytes, bypassing the driver's page layout. The ticket printer
    /// takes control sequences this way, such as the one that opens the cash drawer.
    /// </summary>
    public static class PrintDirect
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class DocInfo
        {
            public string DocName;
            public string OutputFile;
            public string DataType;
        }

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool OpenPrinter(string printerName, out IntPtr printer, IntPtr defaults);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool ClosePrinter(IntPtr printer);

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool StartDocPrinter(IntPtr printer, int level, [In] DocInfo docInfo);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool EndDocPrinter(IntPtr printer);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool StartPagePrinter(IntPtr printer);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool EndPagePrinter(IntPtr printer);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool WritePrinter(IntPtr printer, byte[] bytes, int count, out int written);

        /// <summary>
        /// Each character is sent as one byte (ISO-8859-1), so character codes 0 to 255
        /// arrive as given. Returns false when the printer cannot be opened or written.
        /// </summary>
        public static bool EnviarImpresora(string documento, string texto, string impresora)
        {
            IntPtr printer;
            if (!OpenPrinter(impresora, out printer, IntPtr.Zero))
                return false;

            try
            {
                if (!StartDocPrinter(printer, 1, new DocInfo { DocName = documento, DataType = "RAW" }))
                    return false;

                int written = 0;
                bool ok = StartPagePrinter(printer);
                if (ok)
                {
                    byte[] bytes = System.Text.Encoding.GetEncoding(28591).GetBytes(texto);
                    ok = WritePrinter(printer, bytes, bytes.Length, out written);
                    EndPagePrinter(printer);
                }
                EndDocPrinter(printer);
                return ok && written > 0;
            }
            finally
            {
                ClosePrinter(printer);
            }
        }
    }
}
