/*
 * Shows a loading window for a forecast data operation and closes it with a true dialog result
 * when the view model raises Close.
 */
using Pridabex.Windows.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using ixsaNex.Pridabex.Biz;


namespace Pridabex.Windows
{
    /// <summary>
    /// Lógica de interacción para Loading.xaml
    /// </summary>
    public partial class Loading : Window
    {
        internal Loading(ForecastDataChange operation)
        {
            InitializeComponent();

            LoadingViewModel vm = new LoadingViewModel(operation);
            vm.Close += VmClose;
            DataContext = vm;
        }

        private void VmClose(object sender, EventArgs e)
        {
            LoadingViewModel vm = sender as LoadingViewModel;
            if (vm != null)
            {
                vm.Close -= VmClose;
            }

            // DialogResult is set through the dispatcher so it runs on the window's thread,
            // whichever thread raised Close.
            Dispatcher.Invoke(new System.Action(() =>
            {
                DialogResult = true;
            }));
        }
    }
}
