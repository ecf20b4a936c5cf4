/*
 * Runs a check-in/check-out window whose view model does the work. The code-behind listens for the
 * view model's Close and completion events, plays the "Storyboard" resource after each completed
 * entry, and then either closes the dialog or refreshes the employee list. The window size depends
 * on how many employees the view model holds, so the view model must exist before ResizeForm runs.
 * The password is copied into the view model on every change.
 */
using Pridabex.Windows.Source;
using Pridabex.Windows.ViewModel;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Pridabex.Windows
{
    /// <summary>
    /// Lógica de interacción para CheckInOut.xaml
    /// </summary>
    public partial class CheckInOut : Window
    {
        internal CheckInOut()
        {
            InitializeComponent();

            _vm = new CheckInOutViewModel();
            _vm.Close += VmClose;
            _vm.CheckinOutCompleted += vm_EntradaSalidaCompleted;
            DataContext = _vm;

            // ResizeForm below overwrites all four of these values.
            Width = 803;
            MinWidth = 803;
            Height = 310;
            MinHeight = 310;

            ResizeForm();
        }

        private CheckInOutViewModel _vm;

        /// <summary>
        /// Called both by the view model's Close event and after the close animation; it drops both
        /// subscriptions before setting the dialog result.
        /// </summary>
        private void VmClose(object sender, EventArgs e)
        {
            _vm.Close -= VmClose;
            _vm.CheckinOutCompleted -= vm_EntradaSalidaCompleted;
            this.EnsureDialogResult(true);
        }

        private void vm_EntradaSalidaCompleted(object sender, CheckInOutEventArgs e)
        {
            // Each completion attaches one Completed handler, and that handler removes itself; the
            // removal depends on FindResource returning the same storyboard instance. A null Close
            // is treated as a refresh.
            var storyboard = FindResource("Storyboard") as Storyboard;

            if (e.Close == true)
                storyboard.Completed += Sb_Completed_Close;
            else
                storyboard.Completed += Sb_Completed_Refresh;


            // Exactly one of the enter and leave icons ends up visible.
            if (e.IsIn)
                iconEnter.Visibility = System.Windows.Visibility.Visible;
            else
                iconEnter.Visibility = System.Windows.Visibility.Collapsed;

            if (!e.IsIn)
                iconLeave.Visibility = System.Windows.Visibility.Visible;
            else
                iconLeave.Visibility = System.Windows.Visibility.Collapsed;

            if (!string.IsNullOrEmpty(e.Message))
            {
                txtCheckInOutMessage.Text = e.Message;
                txtCheckInOutMessage.Visibility = System.Windows.Visibility.Visible;
            }
            else
                txtCheckInOutMessage.Visibility = System.Windows.Visibility.Collapsed;

            // The view model has cleared the password; the box follows it.
            txtPassword.Clear();
            Dentro.BeginStoryboard(storyboard);
        }

        void Sb_Completed_Close(object sender, EventArgs e)
        {
            var storyboard = FindResource("Storyboard") as Storyboard;
            storyboard.Completed -= Sb_Completed_Close;
            VmClose(this, EventArgs.Empty);
        }

        void Sb_Completed_Refresh(object sender, EventArgs e)
        {
            var storyboard = FindResource("Storyboard") as Storyboard;
            storyboard.Completed -= Sb_Completed_Refresh;
            // Refreshing the default view re-applies any sorting or filtering to the employee list
            // once the animation ends.
            System.Windows.Data.CollectionViewSource.GetDefaultView(listaemple.ItemsSource).Refresh();
        }

        public void ResizeForm()
        {
            int TotalEmpleados = _vm.Empleados.Count;

            // Columns are clamped to 4–6, and rows are ceil(n/6) capped at 4, with cells of 115 by
            // 145 pixels. For 14 employees, 6 columns give width 790 and 3 rows give height 615;
            // with none, the window is 560 by 180.
            int maxCeldasAncho = Math.Max(Math.Min(TotalEmpleados, 6), 4);
            int TotCeldasAncho = maxCeldasAncho * (100 + 15);

            int maxCeldasAlto = Math.Min((TotalEmpleados / 6) + (TotalEmpleados % 6 > 0 ? 1 : 0), 4);
            int TotCeldasAlto = maxCeldasAlto * (120 + 25);

            Height = 180 + TotCeldasAlto;
            MinHeight = Height;

            //Ancho
            Width = 100 + TotCeldasAncho;
            MinWidth = Width;
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // PreviewKeyDown reaches the window first, so a password key pressed anywhere moves
            // focus to the password box.
            if (Security.IsKeyValidForPassword(e.Key))
            {
                txtPassword.Focus();
            }
        }

        /// <summary>
        /// A PasswordBox cannot be bound, so its text is handed to the view model here.
        /// </summary>
        private void TxtPasswordPasswordChanged(object sender, RoutedEventArgs e)
        {
            _vm.PasswordString = txtPassword.Password;
        }
    }
}
