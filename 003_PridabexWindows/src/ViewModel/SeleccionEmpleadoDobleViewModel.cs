/*
 * Lets the user choose the main and secondary employee for one ticket line whose service splits
 * commission between two people. Both employee lists are built on first read from the employee
 * cache and start on the line's current employees. The selected entries are exposed as
 * EmpleadoRowKey values. Saving writes them back to the line through ChangeEmployees and then
 * raises Close, the same event that cancelling raises.
 */
using System;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Cache;
using Pridabex.Windows.Source;

namespace Pridabex.Windows.ViewModel
{
    public class SeleccionEmpleadoDobleViewModel : ViewModelBase
    {
        public event EventHandler Close;

        private CollectionView _listaEmpleadoPrincipal;

        /// <summary>
        /// Preselects the line's current main employee. When no cached active employee matches, the
        /// view keeps its default current item.
        /// </summary>
        public CollectionView ListaEmpleadoPrincipalView
        {
            get
            {
                if (_listaEmpleadoPrincipal == null)
                {
                    
                    _listaEmpleadoPrincipal = new CollectionView(EmpleadoCache.EmpleadosActivos);

                    var empleado = _listaEmpleadoPrincipal.Cast<EmpleadoRow>()
                        .Where(e => e.EmpleadoID == _ticketLine.EmpleadoID).FirstOrDefault();

                    if (empleado != null)
                    {
                        _listaEmpleadoPrincipal.MoveCurrentTo(empleado);
                    }
                    
                }

                return _listaEmpleadoPrincipal;
            }
        }

        public EmpleadoRowKey SelectedEmpleadoPrincipal
        {
            get
            {
                var empleado = ListaEmpleadoPrincipalView.CurrentItem as EmpleadoRow;
                if (empleado == null) return null;

                return new EmpleadoRowKey {EmpleadoID = empleado.EmpleadoID};
            }
        }

        private CollectionView _listaEmpleadoSecundario;

        /// <summary>
        /// Preselection is attempted only when the line carries a secondary ID other than
        /// Guid.Empty, and succeeds only if that ID appears in EmpleadosActivoswNothingText.
        /// </summary>
        public CollectionView ListaEmpleadoSecundarioView
        {
            get
            {
                if (_listaEmpleadoSecundario == null)
                    
                {
                    _listaEmpleadoSecundario = new CollectionView(EmpleadoCache.EmpleadosActivoswNothingText);

                    if (_ticketLine.EmpleadoSecundarioID != Guid.Empty)
                    {
                        var empleado = _listaEmpleadoSecundario.Cast<EmpleadoRow>()
                            .Where(e => e.EmpleadoID == _ticketLine.EmpleadoSecundarioID).FirstOrDefault();

                        if (empleado != null)
                        {
                            _listaEmpleadoSecundario.MoveCurrentTo(empleado);
                        }
                    }
                    
                }

                return _listaEmpleadoSecundario;
            }
        }

        /// <summary>
        /// Null when the current item is not an EmpleadoRow, for example when nothing is current.
        /// </summary>
        public EmpleadoRowKey SelectedEmpleadoSecundario
        {
            get
            {
                var empleado = ListaEmpleadoSecundarioView.CurrentItem as EmpleadoRow;

                return empleado == null ? null : new EmpleadoRowKey {EmpleadoID = empleado.EmpleadoID};
            }
        }

        private ICommand _closeCommand;
        private ICommand _saveCommand;

        private TicketItemLine _ticketLine;

        /// <summary>
        /// line must not be null, because the lists and both service texts read it.
        /// </summary>
        internal SeleccionEmpleadoDobleViewModel(TicketItemLine line)
        {
            _ticketLine = line;
        }

        /// <summary>
        /// Shows the first component name with its commission percentage, or an empty string when
        /// the line has no ServicioRow.
        /// </summary>
        public string ServicioPrincipal =>
            _ticketLine.ServicioRow != null
            ? (string.Format("{0} ({1}%)", _ticketLine.ServicioRow.TagServicioCompuestoNombre1,
                _ticketLine.ServicioRow.TagServicioCompuestoComision1))
            : string.Empty;

        /// <summary>
        /// Shows the second name with the rest of the first commission: a first share of 60 gives
        /// "(40%)".
        /// </summary>
        public string ServicioSecundario =>
            _ticketLine.ServicioRow != null
                ? string.Format("{0} ({1}%)", _ticketLine.ServicioRow.TagServicioCompuestoNombre2,
                    100 - _ticketLine.ServicioRow.TagServicioCompuestoComision1)
                : string.Empty;


        public ICommand CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                {
                    _closeCommand = new DelegateCommand(CloseCommandExecute);
                }

                return _closeCommand;
            }
        }
        
        private void CloseCommandExecute()
        {
            if (Close != null)
            {
                Close(this,EventArgs.Empty);
            }
        }
        
        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new DelegateCommand(SaveCommandExecute);
                }

                return _saveCommand;
            }
        }
        
        /// <summary>
        /// Nothing is written when no main employee is current, and the Close event fires
        /// afterwards in every case. The secondary key passed on may be null.
        /// </summary>
        private void SaveCommandExecute()
        {
            if (SelectedEmpleadoPrincipal != null)
            {
                _ticketLine.ChangeEmployees(SelectedEmpleadoPrincipal, SelectedEmpleadoSecundario);
            }

            CloseCommandExecute();
        }
    }
}
