/*
 * Opens a cash drawer through native functions exported by usbcr.dll: EnviarCajonUSB opens the USB
 * link, sends the drawer command and closes the link, and turns any exception into a warning box.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Pridabex.Services.Client;
using Pridabex.Windows.Localization;

namespace Pridabex.Windows.Source
{
  public class PrintUSB
  {
    [DllImport("usbcr.dll", CharSet = CharSet.Auto)]
    public static extern int OpenUSB();

    [DllImport("usbcr.dll", CharSet = CharSet.Auto)]
    public static extern long CloseUSB();

    [DllImport("usbcr.dll", CharSet = CharSet.Auto)]
    public static extern long DrawerOpen(long ByValID);

    [DllImport("usbcr.dll", CharSet = CharSet.Auto)]
    public static extern long DrawerState(long ByValID);

    /// <summary>
    /// Envia Comando para Liberar el ajon USB
    /// </summary>
    public static void EnviarCajonUSB()
    {
      try
      {
        // The drawer command and CloseUSB run only when OpenUSB returns 0; any other result skips
        // both and shows no message.
        if (OpenUSB() == 0)
        {
          DrawerOpen(7);
          CloseUSB();
        }
      }
      catch (Exception)
      {

        MessageBoxPridaBex.Show(
          TextResources.ErrorPosiflex,
          "Pridabex",
          MessageBoxButtons.OK,
          MessageBoxIcon.Exclamation
        );
      }
    }
  }
}
