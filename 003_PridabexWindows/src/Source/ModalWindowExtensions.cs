using System;
using System.Windows;

namespace Pridabex.Windows.Source
{
    public static class ModalWindowExtensions
    {
        ///<devdoc>
        ///     Show modal dialog, owned by the main window when it is visible.
        ///</devdoc> 
        public static bool? CustomShowDialog(this Window wnd)
        {
            // A null window returns null without showing anything.
            if (wnd == null) return null;

            // The main window becomes the owner only while it is visible; otherwise the dialog
            // opens with no owner.
            if (Application.Current.MainWindow.Visibility == System.Windows.Visibility.Visible)
                wnd.Owner = Application.Current.MainWindow;

            return wnd.ShowDialog();
        }

        ///<devdoc>
        ///     Set the dialog result while the window is still active.
        ///</devdoc>
        public static void EnsureDialogResult(this Window wnd, bool? value)
        {
            if (wnd == null) return;
            // Acts only while the window is active.
            if (wnd.Dispatcher.Invoke(() => wnd.IsActive))
            {
                // Invoke moves the call to the window's thread, so this can be called from any
                // thread. The check is repeated because the window may stop being active before
                // the call runs. Setting DialogResult closes a dialog opened with ShowDialog.
                wnd.Dispatcher.Invoke((Action)(() => { if (wnd.IsActive) wnd.DialogResult = value; }));
            }
        }
    }
}
