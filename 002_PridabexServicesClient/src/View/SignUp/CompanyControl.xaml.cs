namespace Pridabex.Services.Client.View.SignUp
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for CompanyControl.xaml
    /// </summary>
    public partial class CompanyControl : UserControl
    {
        public CompanyControl()
        {
            // InitializeComponent creates countryLoadError; the field stays null until this call
            // runs.
            this.InitializeComponent();
        }
    }
}
