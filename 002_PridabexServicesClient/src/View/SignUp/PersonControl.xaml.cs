using System.Windows;
using System.Windows.Controls;
using Pridabex.Services.Client.ViewModel.SignUp;

namespace Pridabex.Services.Client.View.SignUp
{
    /// <summary>
    /// Interaction logic for PersonControl.xaml
    /// </summary>
    public partial class PersonControl : UserControl
    {
        public PersonControl()
        {
            // Creates the named boxes; PasswordBox.Password is not a dependency property, so it
            // cannot be bound.
            this.InitializeComponent();
        }

        /// <summary>
        /// Hands each PasswordBox text to the matching field of the person step.
        /// </summary>
        private void Password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is PersonViewModel vm)
            {
                if (sender == this.txtPassword)
                    vm.Password.Value = this.txtPassword.Password;
                else
                    vm.ConfirmPassword.Value = this.txtRePassword.Password;
            }
        }
    }
}
