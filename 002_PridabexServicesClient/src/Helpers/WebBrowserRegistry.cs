using Microsoft.Win32;
using System.Diagnostics;
using System.IO;

namespace Pridabex.Services.Client.Helpers
{
    /// <summary>
    /// The WPF WebBrowser renders as an old Internet Explorer unless the program is listed under
    /// FEATURE_BROWSER_EMULATION; the payment pages need the current engine (IE 11).
    /// </summary>
    internal static class WebBrowserRegistry
    {
        private const string BrowserEmulationKey = @"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION";
        private const int InternetExplorer11 = 11001;

        private static string ProgramName => Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);

        public static bool IsBrowserEmulationSet()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(BrowserEmulationKey))
                return key?.GetValue(ProgramName) != null;
        }

        public static void SetBrowserEmulationVersion()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(BrowserEmulationKey))
                key?.SetValue(ProgramName, InternetExplorer11, RegistryValueKind.DWord);
        }
    }
}
