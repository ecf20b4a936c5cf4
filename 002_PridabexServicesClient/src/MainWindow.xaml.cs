using MahApps.Metro.Controls;

namespace Pridabex.Services.Client
{
    /// <summary>
    /// The cloud window: its frame shows the screens, and MainViewModel (set by the navigation
    /// service) drives the title bar and the side menu.
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
