/*
 * Window that creates a service appointment from one of three starting points: a start date, a
 * start date with an employee id, or an existing scheduler appointment with a date. Each overload
 * first runs the parameterless constructor to load the XAML, then builds the matching view model
 * and hands it to InitViewModel. InitViewModel sets the DataContext, wires the client and service
 * pickers so their selections are pushed into the view model, and focuses the client box.
 */
using System;
using System.Windows;
using Pridabex.Windows.Controls;
using Pridabex.Windows.ViewModel;


namespace Pridabex.Windows
{
    /// <summary>
    ///  Permite crear un servicio sin seleccionar el empleado en primer lugar.
    /// </summary>
    public partial class CrearCitaClienteRapido
    {

        #region Fields

        CrearCitaClienteRapidoViewModel _vm;

        #endregion //Fields

        #region Constructors

        /// <summary>
        /// Used on its own, this only loads the XAML: _vm stays null and the picker handlers are
        /// never attached.
        /// </summary>
        internal CrearCitaClienteRapido()
        {
            InitializeComponent();
        }

        internal CrearCitaClienteRapido(DateTime fechaInicio)
            : this()
        {
            _vm = new CrearCitaClienteRapidoViewModel(fechaInicio);
            InitViewModel(_vm);
        }

        internal CrearCitaClienteRapido(DateTime fechaInicio, Guid empleadoID)
            : this()
        {
            _vm = new CrearCitaClienteRapidoViewModel(fechaInicio, empleadoID);
            InitViewModel(_vm);
        }

        internal CrearCitaClienteRapido(Telerik.Windows.Controls.Scheduler.IAppointment appoint, DateTime fechaInicio)
            : this()
        {
            _vm = new CrearCitaClienteRapidoViewModel(appoint, fechaInicio);
            InitViewModel(_vm);
        }



        #endregion //Constructors


        #region Private Methods

        private void txtServicio_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The picker's current item is copied into the view model on every selection change.
            _vm.SelectedService = txtServicio.SelectedItem;
        }

        private void txtCliente_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            _vm.SelectedCustomer = txtCliente.SelectedItem;
        }

        private void InitViewModel(CrearCitaClienteRapidoViewModel vm)
        {
            // DataContext is taken from the _vm field, so callers must assign _vm before this
            // call, as each overload does.
            DataContext = _vm;
            txtCliente.SelectedItemChanged += txtCliente_SelectedItemChanged;
            txtServicio.SelectedItemChanged += txtServicio_SelectedItemChanged;
            txtCliente.Focus();
        }

        #endregion // Private Methods


    }
}
