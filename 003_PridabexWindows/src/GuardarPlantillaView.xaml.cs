/*
 * Opens a window for saving a template by passing the template XML string to its view model and
 * binding it.
 */
using Pridabex.Windows.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Pridabex.Windows
{
    /// <summary>
    /// Lógica de interacción para GuardarPlantillaView.xaml
    /// </summary>
    public partial class GuardarPlantillaView : Window
    {
        internal GuardarPlantillaView(string plantillaXml)
        {
            InitializeComponent();

            GuardarPlantillaViewModel vm = new GuardarPlantillaViewModel(plantillaXml);

            DataContext = vm;
        }
    }
}
