namespace Pridabex.Services.Client.View.Store
{
    using System.Windows.Controls;

    /// <summary>
    /// Lógica de interacción para StorePage.xaml
    /// </summary>
    public partial class StorePage : Page
    {
        /// <summary>
        /// InitializeComponent loads the XAML, and named elements stay null until it runs.
        /// </summary>
        public StorePage()
        {
            this.InitializeComponent();
        }
    }
}
