/*
 * Login and check-in/out window whose layout follows the LoginViewModel's mode and whose closing
 * is driven by view model events. The constructor subscribes to the view model's ModeChanged,
 * Close and CheckinOutCompleted events, then runs the mode handler once to lay out the window. A
 * completed check-in/out shows an icon and message through a storyboard. When the storyboard
 * finishes, it either closes the dialog or refreshes the employee list. VmClose removes every view
 * model subscription before setting DialogResult, so the view model no longer calls into a closed
 * window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Pridabex.Windows.ViewModel;
using Pridabex.Windows.Source;

namespace Pridabex.Windows
{
    public partial class Login
    {
        private LoginViewModel _vm;

        internal Login(bool checkInOutMode = false)
        {
            InitializeComponent();

            _vm = new LoginViewModel(checkInOutMode);
            _vm.ModeChanged += vm_ModeChanged;
            _vm.Close += VmClose;
            _vm.CheckinOutCompleted += vm_EntradaSalidaCompleted;
            DataContext = _vm;
            // The view model does not raise ModeChanged on construction, so this direct call
            // applies the starting mode's visibility and size.
            vm_ModeChanged(this, EventArgs.Empty);
        }

        private void vm_ModeChanged(object sender, EventArgs e)
        {
            switch (_vm.Mode)
            {
                case LoginViewModel.LoginViewMode.Login:
                    if (_vm.IsUserLogged)
                    {
                        btnAtras.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        btnAtras.Visibility = Visibility.Collapsed;
                    }
                    grdChangePassword.Visibility = Visibility.Collapsed;
                    btnSalir.Visibility = Visibility.Visible;
                    btnUsus.Visibility = Visibility.Collapsed;
                    panCurrentUser.Visibility = Visibility.Collapsed;
                    panUserList.Visibility = Visibility.Visible;
                    // These fixed sizes are overwritten straight away by ResizeForm, which sizes
                    // the window from the employee count.
                    Width = 803;
                    MinWidth = 803;
                    Height = 310;
                    MinHeight = 310;
                    // Cambiar altura y anchura de la ventana
                    ResizeForm();
                    break;

                case LoginViewModel.LoginViewMode.CurrentUserView:
                    btnAtras.Visibility = Visibility.Collapsed;
                    grdChangePassword.Visibility = Visibility.Visible;
                    btnSalir.Visibility = Visibility.Visible;
                    btnUsus.Visibility = Visibility.Visible;
                    panCurrentUser.Visibility = Visibility.Visible;
                    panUserList.Visibility = Visibility.Collapsed;
                    Width = 615;
                    MinWidth = 615;
                    Height = 250;
                    MinHeight = 250;
                    break;
            }
        }

        private void VmClose(object sender, EventArgs e)
        {
            _vm.Close -= VmClose;
            _vm.ModeChanged -= vm_ModeChanged;
            _vm.CheckinOutCompleted -= vm_EntradaSalidaCompleted;
            // The assignment is marshalled onto the window's dispatcher, so the close works even
            // when the view model raises Close from another thread.
            this.Dispatcher.Invoke(new Action(() => { this.DialogResult = true; }));
        }

        private void vm_EntradaSalidaCompleted(object sender, CheckInOutEventArgs e)
        {
            Storyboard sb = this.FindResource("Storyboard") as Storyboard;
            // The Completed handler is added on each check-in/out and removes itself when it
            // fires, so every animation run triggers exactly one close or refresh.
            if (e.Close)
                sb.Completed += Sb_Completed_Close;
            else
                sb.Completed += Sb_Completed_Refresh;

            iconEnter.Visibility = e.IsIn ? Visibility.Visible : Visibility.Collapsed;
            iconLeave.Visibility = e.IsIn ? Visibility.Collapsed : Visibility.Visible;

            if (!String.IsNullOrEmpty(e.Message))
            {
                txtCheckInOutMessage.Text = e.Message;
                txtCheckInOutMessage.Visibility = Visibility.Visible;
            }
            else
                txtCheckInOutMessage.Visibility = Visibility.Collapsed;

            Dentro.BeginStoryboard(sb);
        }

        private void Sb_Completed_Close(object sender, EventArgs e)
        {
            (this.FindResource("Storyboard") as Storyboard).Completed -= Sb_Completed_Close;
            // Reuses the view model close path, so the subscriptions are removed here as well.
            VmClose(this, EventArgs.Empty);
        }

        private void Sb_Completed_Refresh(object sender, EventArgs e)
        {
            (this.FindResource("Storyboard") as Storyboard).Completed -= Sb_Completed_Refresh;
            // Re-evaluates the default view of the employee list, so items show their changed
            // check-in/out state.
            System.Windows.Data.CollectionViewSource.GetDefaultView(listaemple.ItemsSource).Refresh();
        }

        public void ResizeForm()
        {
            int totalEmpleados = _vm.Empleados.Count;
            // Uses between 4 and 6 columns of 115 wide, e.g. 8 employees give min(8,6)=6, so 690
            // and a window width of 790; 2 employees still give 4 columns, so 560.
            int AnchoBase = Math.Max(Math.Min(totalEmpleados, 6), 4) * 115;
            // Rows are ceil(count/6), capped at 4, of 145 high, e.g. 8 employees give 1 + 1 = 2
            // rows, so 290 and a height of 470; 0 employees give height 180.
            int AltoBase = Math.Min(totalEmpleados / 6 + (totalEmpleados % 6 > 0 ? 1 : 0), 4) * 145;
            Height = 180 + AltoBase;
            MinHeight = Height;
            Width = 100 + AnchoBase;
            MinWidth = Width;
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Typing a password key anywhere in the window moves focus to the password box.
            if (Security.IsKeyValidForPassword(e.Key))
            {
                txtPassword.Focus();
            }
        }
    }
}
