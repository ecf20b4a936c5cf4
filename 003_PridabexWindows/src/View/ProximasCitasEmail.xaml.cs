/*
 * Code-behind for a window that makes a new view model its DataContext and has it load its data
 * once, on the first Loaded event.
 */
using System.Windows;
using Pridabex.Windows.ViewModel;

namespace Pridabex.Windows.View
{
    /// <summary>
    /// Lógica de interacción para ProximasCitasEmail.xaml
    /// </summary>
    public partial class ProximasCitasEmail : Window
    {
        public ProximasCitasEmail()
        {
            this.InitializeComponent();
            var vm = new ProximasCitasEmailViewModel();
            this.DataContext = vm;
            Loaded += ProximasCitasEmail_Loaded;
        }
        private void ProximasCitasEmail_Loaded(object sender, RoutedEventArgs e)
        {
            // Detaching first keeps LoadData to one call even if Loaded is raised again.
            Loaded -= ProximasCitasEmail_Loaded;
            if (DataContext is ProximasCitasEmailViewModel vm)
            {
                vm.LoadData();
            }
        }
    }
}
