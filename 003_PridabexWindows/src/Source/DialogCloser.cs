using System.Windows;

namespace Pridabex.Windows.Source
{
    /// <summary>
    /// Closes a dialog from its view model: bind DialogCloser.DialogResult on the Window to the
    /// view model's IsDialogClose, and setting that to true or false closes the window with that
    /// result.
    /// </summary>
    public static class DialogCloser
    {
        public static readonly DependencyProperty DialogResultProperty =
            DependencyProperty.RegisterAttached("DialogResult", typeof(bool?), typeof(DialogCloser), new PropertyMetadata(null, DialogResultChanged));

        public static bool? GetDialogResult(Window window)
        {
            return (bool?)window.GetValue(DialogResultProperty);
        }

        public static void SetDialogResult(Window window, bool? value)
        {
            window.SetValue(DialogResultProperty, value);
        }

        private static void DialogResultChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = d as Window;
            if (window != null && e.NewValue != null)
                window.EnsureDialogResult((bool?)e.NewValue);
        }
    }
}
