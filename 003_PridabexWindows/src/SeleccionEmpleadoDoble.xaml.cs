/*
 * Dialog for choosing employees from a main list and a secondary list for one ticket line. It
 * sizes itself from both lists and closes with DialogResult true when the view model raises Close.
 */
using System;
using System.Windows;
using Pridabex.Windows.ViewModel;

namespace Pridabex.Windows
{
    /// <summary>
    /// Interaction logic for SeleccionEmpleadoDoble.xaml
    /// </summary>
    public partial class SeleccionEmpleadoDoble : Window
    {
        internal SeleccionEmpleadoDoble(Source.TicketItemLine line)
        {
            InitializeComponent();

            SeleccionEmpleadoDobleViewModel = new SeleccionEmpleadoDobleViewModel(line);
            SeleccionEmpleadoDobleViewModel.Close += VmClose;
            this.DataContext = SeleccionEmpleadoDobleViewModel;

            ResizeForm();
        }

        public SeleccionEmpleadoDobleViewModel SeleccionEmpleadoDobleViewModel { get; private set; }

        private void VmClose(object sender, EventArgs e)
        {
            SeleccionEmpleadoDobleViewModel.Close -= VmClose;
            Dispatcher.Invoke(new Action(() =>
            {
                DialogResult = true;
            }));
        }

        public void ResizeForm()
        {
            int itemsPrincipalCont = this.SeleccionEmpleadoDobleViewModel.ListaEmpleadoPrincipalView.Count;
            int itemsSecundarioCont = this.SeleccionEmpleadoDobleViewModel.ListaEmpleadoSecundarioView.Count;
            var width = Math.Max(Math.Min(itemsPrincipalCont, 6), 4) * 115;
            var widthS = Math.Max(Math.Min(itemsSecundarioCont, 6), 4) * 115;
            // The width follows the wider list, each counted as four to six tiles of 115.
            width = Math.Max(width, widthS);
            var height = (itemsPrincipalCont / 6) + ((itemsPrincipalCont % 6) > 0 ? 1 : 0);
            var heightSec = (itemsSecundarioCont / 6) + ((itemsSecundarioCont % 6) > 0 ? 1 : 0);
            // Each list needs one row per six employees, with a partial row rounded up. The sum is
            // capped at four rows of 150, and the secondary grid row gets a double share when it
            // needs more rows. For 7 and 13 employees: 2 and 3 rows, height min(5,4)*150=600,
            // width 690, so the window is 790 by 780.
            var heightTotal = Math.Min(height + heightSec, 4) * 150;

            this.rowSecundario.Height = new GridLength((heightSec > height ? 2 : 1), GridUnitType.Star);
            Height = 180 + heightTotal;
            MinHeight = Height;
            Width = 100 + width;
            MinWidth = Width;
        }
    }
}
