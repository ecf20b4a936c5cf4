/*
 * Code-behind for the points configuration page, whose bindings are served by a
 * ConfigPuntosViewModel set as its data context.
 */
namespace Pridabex.Windows
{
    using System.Windows;
    using System.Windows.Controls;
    using Cache;
    using System.Windows.Forms;
    using Localization;
    using ViewModel;

    /// <summary>
    /// Interaction logic for Puntos.xaml
    /// </summary>
    public partial class Puntos : Page
    {
        public Puntos()
        {
            InitializeComponent();

            this.DataContext = new ConfigPuntosViewModel();
        }
    }
}
