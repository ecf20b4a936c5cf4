using System;
using System.Net.NetworkInformation;
using System.Windows;

namespace Pridabex.Services.Client
{
    /// <summary>
    /// Checked before the cloud window opens: without a network connection it tells the user and
    /// answers false, so the main program stays where it was.
    /// </summary>
    public static class PopUpCloudServices
    {
        public static void Check(Action<bool> onChecked)
        {
            if (NetworkInterface.GetIsNetworkAvailable())
            {
                onChecked(true);
                return;
            }

            MessageBox.Show(Resources.Resources.EXCEPTION_Network_Message, Resources.Resources.MAIN_TITLE, MessageBoxButton.OK, MessageBoxImage.Warning);
            onChecked(false);
        }
    }
}
