/*
 * Dialog for picking an employee, optionally behind a password. The view model holds the list and
 * the selection. The window sizes itself from the list length, forwards password text and key
 * focus, and closes with DialogResult true when the view model raises Close. Callers then read
 * SelectedEmpleado.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Pridabex.Windows.ViewModel;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Source;

namespace Pridabex.Windows
{
    public partial class SeleccionEmpleado : Window
    {
        /// <summary>
        /// Chains with no preset employee and no password requirement.
        /// </summary>
        internal SeleccionEmpleado(bool allowNotSelected)
            : this(allowNotSelected,null,false)
        {
        }

        internal SeleccionEmpleado(bool allowNotSelected, EmpleadoRowKey emplKey, bool isPasswordRequierd)
        {
            InitializeComponent();

            SeleccionEmpleadoViewModel = new SeleccionEmpleadoViewModel(allowNotSelected, emplKey, isPasswordRequierd);
            SeleccionEmpleadoViewModel.Close += VmClose;
            this.DataContext = SeleccionEmpleadoViewModel;

            ResizeForm();
        }
        public SeleccionEmpleadoViewModel SeleccionEmpleadoViewModel { get; private set; }

        public EmpleadoRowKey SelectedEmpleado { get{ return SeleccionEmpleadoViewModel.SelectedEmpleado; }}

        private void VmClose(object sender, EventArgs e)
        {
            SeleccionEmpleadoViewModel.Close -= VmClose;
            // Unsubscribing first keeps a repeated Close from reaching the window again, and the
            // dispatcher runs the DialogResult assignment on the window's own thread.
            Dispatcher.Invoke(new Action(() =>
            {
                DialogResult = true;
            }));
        }

        public void ResizeForm()
        {
            var itemsCount = SeleccionEmpleadoViewModel.EmpleadosView.Count;
            // Tiles are 115 wide, with rows of six, and the width is clamped to between four and
            // six tiles; rows are 145 high, capped at four. For 8 employees the width is 6*115=690
            // and there are 2 rows, so 290 high, making the window 790 by 470. With no employees
            // it is 560 by 180.
            var width = Math.Max(Math.Min(itemsCount, 6), 4) * 115;
            var height = Math.Min((itemsCount / 6) + ((itemsCount % 6) > 0 ? 1 : 0  ), 4) * 145;
            Height = 180 + height;
            MinHeight = Height;
            Width = 100 + width;
            MinWidth = Width;
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // PreviewKeyDown fires before the focused control handles the key, so a key accepted
            // by Security.IsKeyValidForPassword moves focus to the password box when a password is
            // required.
            if (SeleccionEmpleadoViewModel.IsPasswordRequired && Security.IsKeyValidForPassword(e.Key)) {
                this.txtPassword.Focus();
            }
        }

        /// <summary>
        /// A PasswordBox cannot be bound, so its text is handed to the view model here.
        /// </summary>
        private void TxtPasswordPasswordChanged(object sender, RoutedEventArgs e)
        {
            SeleccionEmpleadoViewModel.PasswordString = txtPassword.Password;
        }
    }
}
