using System.Windows.Controls;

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
    }
}
