namespace Pridabex.Services.Client.View.SignUp
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for FinalControl.xaml
    /// </summary>
    public partial class FinalControl : UserControl
    {
        public FinalControl()
        {
            // Loads the markup; its empty Grid gives this step no named elements.
            this.InitializeComponent();
        }
    }
}
