/*
 * Keeps the open tickets of the current till in an ObservableCollection viewed through its default
 * CollectionView, whose current item is the ticket being worked on. Current lazily creates one
 * shared instance and loads the open tickets once through Init. Ticket creation methods build or
 * fetch a TicketItem, append it and make it current. Edit methods remove the ticket and insert it
 * again so bound views refresh, then reselect it. The remaining methods open the payment, history,
 * appointment and discount dialogs for the current ticket.
 */
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Localization;
using Pridabex.Windows.Source.Base;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;

namespace Pridabex.Windows.Source
{
    class TicketManager
    {
        /// <summary>
        /// Shared instance, created and initialised on first access to Current.
        /// </summary>
        private static TicketManager _current;

        private readonly EmpleadoManager _managerEmpleados;
        private readonly ObservableCollection<TicketItem> _tickets;
        /// <summary>
        /// Default view over _tickets; its CurrentItem is what CurrentTicket returns.
        /// </summary>
        private CollectionView _cvTickets;
        /// <summary>
        /// Set at the end of Init so later calls return at once and tickets are not loaded twice.
        /// </summary>
        private bool _initialized;

        public TicketManager()
        {
            _managerEmpleados = new EmpleadoManager();
            _tickets = new ObservableCollection<TicketItem>();
            _cvTickets = (CollectionView)CollectionViewSource.GetDefaultView(_tickets);
        }

        public static TicketManager Current
        {
            get
            {
                if (_current == null)
                {
                    _current = new TicketManager();
                    _current.Init(CajaManager.Current.CajaID);
                }

                return _current;
            }
        }

        public CollectionView Tickets
        {
            get { return _cvTickets; }
            set { _cvTickets = value; }
        }

        /// <summary>
        /// Null when the view has no current item, e.g. when no tickets are open.
        /// </summary>
        public TicketItem CurrentTicket
        {
            get
            {
                if (_cvTickets.CurrentItem == null)
                {
                    return null;
                }

                return (TicketItem)_cvTickets.CurrentItem;
            }
        }

        public EmpleadoManager EmpleadoManager
        {
            get { return _managerEmpleados; }
        }

        /// <summary>
        /// Loads every open ticket of the given till and makes the first one current when any
        /// exist.
        /// </summary>
        public void Init(int cajaID)
        {
            if (_initialized) return;

            CajaRowKey cajaKey = new CajaRowKey();
            cajaKey.CajaID = cajaID;

            var openTickets = Service.Venta.GetOpenTickets(cajaKey);

            foreach (Ticket ticket in openTickets)
            {
                _tickets.Add(new TicketItem(ticket, this));
            }

            if (_tickets.Count > 0)
            {
                _cvTickets.MoveCurrentToFirst();
            }

            _initialized = true;
        }

        /// <summary>
        /// Opens a ticket for the generic female client constant; AddTicketHombre does the same
        /// with the male one.
        /// </summary>
        public bool AddTicketMujer()
        {
            ClienteRowKey cliente = new ClienteRowKey();
            cliente.ClienteID = Const.ClienteVariosMujer;
            return AddTicket(cliente);
        }

        public bool AddTicketHombre()
        {
            ClienteRowKey cliente = new ClienteRowKey();
            cliente.ClienteID = Const.ClienteVariosHombre;
            return AddTicket(cliente);
        }

        /// <summary>
        /// Uses the employee manager's current employee.
        /// </summary>
        public bool AddTicket(ClienteRowKey cliente)
        {
            return AddTicket(cliente, _managerEmpleados.CurrentKey);
        }


        /// <summary>
        /// Without a valid licence, refuses a new ticket once the day's sales reach
        /// Const.MaxCajaDia, showing a message and returning false. Otherwise the ticket is added
        /// to the collection, saved and made current.
        /// </summary>
        public bool AddTicket(ClienteRowKey cliente, EmpleadoRowKey empleado)
        {
            if (!Service.Licensing.IsValid())
            {
                if (Service.Venta.GetVentasDia() >= Const.MaxCajaDia)
                {
                    MessageBoxPridaBex.Show(TextResources.LimiteCajaDiaDemo, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                    return false;
                }
            }

            TicketItem ticket = new TicketItem(this, cliente, empleado);
            _tickets.Add(ticket);
            ticket.Save();
            _cvTickets.MoveCurrentTo(ticket);

            return true;
        }

        /// <summary>
        /// The refund ticket is created by the service for the logged-in employee and the current
        /// till, then read back in full before being added and made current.
        /// </summary>
        public void AddTicketRefund(TicketRowKey originalTicketKey)
        {
            TicketRowKey ticketKey = Service.Venta.AddTicketRefund(originalTicketKey, new EmpleadoRowKey { EmpleadoID = Security.Current.EmpleadoID }, CajaManager.Current.Key);
            TicketItem tick = new TicketItem(Service.Venta.GetTicket(ticketKey), this);
            _tickets.Add(tick);
            _cvTickets.MoveCurrentTo(tick);
        }

        public void AddTicketFromPresupuesto(PresupuestoRowKey presupuestoKey)
        {
            TicketRowKey ticketKey = Service.Venta.PresupuestoToTicket(presupuestoKey, new EmpleadoRowKey { EmpleadoID = Security.Current.EmpleadoID }, CajaManager.Current.Key);
            TicketItem tick = new TicketItem(Service.Venta.GetTicket(ticketKey), this);
            _tickets.Add(tick);
            _cvTickets.MoveCurrentTo(tick);
        }

        /// <summary>
        /// Replaces the client with a blank Cliente that keeps only the sex flag: any client other
        /// than ClienteVariosHombre counts as female. The stored ticket's client is not changed
        /// here. Removing and inserting at the same index raises collection notifications so views
        /// re-read the ticket without moving it.
        /// </summary>
        public void EditTicket(TicketItem ticket)
        {
            int index = _tickets.IndexOf(ticket);
            _tickets.Remove(ticket);
            Guid clie = ticket.Cliente.ClienteID;

            ticket.Cliente = new Cliente
            {
                SexoMujer = !clie.Equals(Const.ClienteVariosHombre)
            };

            _tickets.Insert(index, ticket);
            _cvTickets.MoveCurrentTo(ticket);
        }

        public void EditTicket(TicketItem ticket, Cliente cliente)
        {
            int index = _tickets.IndexOf(ticket);
            _tickets.Remove(ticket);

            ticket.Cliente = cliente;

            // A client with an empty ID is kept in memory only.
            if (!cliente.ClienteID.Equals(Guid.Empty))
            {
                Service.Common.Update("Ticket", "clienteID", cliente.ClienteID, "ticketID", ticket.TicketID);
            }

            _tickets.Insert(index, ticket);
            _cvTickets.MoveCurrentTo(ticket);
        }

        /// <summary>
        /// Writes the employee changes for one line to the database, then mirrors them on the
        /// matching lines in memory, and reinserts the ticket at the caller's posicion. A distinct
        /// secondary employee keeps the principal share from the line service's
        /// TagServicioCompuestoComision1; a secondary equal to the primary, or none, clears it and
        /// sets the principal share to 100.
        /// </summary>
        public void EditEmpleadoTicketLinea(TicketItem ticket, int ticketLineaID, int posicion, Guid empleadoID, Guid? empleadoSecundarioID)
        {

            _tickets.Remove(ticket);

            ticket.EmpleadoID = empleadoID;

            if (empleadoID != default(Guid))
            {
                Service.Common.Update("TicketLinea", "empleadoID", empleadoID, "ticketLineaID", ticketLineaID);
            }

            if (empleadoSecundarioID.HasValue && empleadoSecundarioID.Value != default(Guid))
            {
                if (empleadoID != empleadoSecundarioID.Value)
                {
                    Service.Common.Update("TicketLinea", "empleadoSecundarioID", empleadoSecundarioID.Value, "ticketLineaID", ticketLineaID);
                }
                else
                {
                    Service.Common.Update("TicketLinea", "empleadoSecundarioID", (object)null, "ticketLineaID", ticketLineaID);
                    Service.Common.Update("TicketLinea", "porcComisionEmpPrincipal", 100, "ticketLineaID", ticketLineaID);
                }
            }
            else
            {
                Service.Common.Update("TicketLinea", "empleadoSecundarioID", (object)null, "ticketLineaID", ticketLineaID);
                Service.Common.Update("TicketLinea", "porcComisionEmpPrincipal", 100, "ticketLineaID", ticketLineaID);
            }

            foreach (var ticketLinea in ticket.Lineas.Where(til => til.TicketLineaID == ticketLineaID))
            {
                ticketLinea.EmpleadoID = empleadoID;

                if (empleadoSecundarioID.HasValue)
                {
                    if (empleadoSecundarioID.Value != default(Guid) && empleadoSecundarioID.Value != empleadoID)
                    {
                        ticketLinea.EmpleadoSecundarioID = empleadoSecundarioID.Value;
                        // Reads ServicioRow, so this path needs a service line.
                        ticketLinea.PorcComisionEmpPrincipal = ticketLinea.ServicioRow.TagServicioCompuestoComision1;
                        Service.Common.Update("TicketLinea", "porcComisionEmpPrincipal", ticketLinea.ServicioRow.TagServicioCompuestoComision1, "ticketLineaID", ticketLineaID);
                    }
                    else
                    {
                        ticketLinea.EmpleadoSecundarioID = default(Guid);
                    }
                }
                else
                {
                    ticketLinea.EmpleadoSecundarioID = default(Guid);
                }
            }

            _tickets.Insert(posicion, ticket);
            _cvTickets.MoveCurrentTo(ticket);
        }

        /// <summary>
        /// Clears earlier payments of the current ticket before opening the payment dialog; nothing
        /// happens when no ticket is current.
        /// </summary>
        public void Pagar()
        {
            if (CurrentTicket != null)
            {
                CurrentTicket.ResetPagos();
                Pago win = new Pago(null);
                win.CustomShowDialog();
            }
        }

        public void HistorialTickets()
        {
            HistoricoTickets win = new HistoricoTickets();
            win.CustomShowDialog();
        }

        /// <summary>
        /// Shows the appointment dialog only when it finds appointments, otherwise an information
        /// message.
        /// </summary>
        public void SelectCita()
        {
            BuscarCita win = new BuscarCita(this);
            if (win.NumeroCitas != 0)
            {
                win.CustomShowDialog();
            }
            else
            {
                MessageBoxPridaBex.Show(TextResources.InfoNoCitas, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Returns the dialog's _tk field when appointments exist, else null; the dialog is not
        /// shown.
        /// </summary>
        public TicketManager SelectCitaInicio()
        {
            BuscarCita winCita = new BuscarCita(this);
            if (winCita.NumeroCitas != 0)
            {
                return winCita._tk;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Removes the ticket from the list only; the database is not touched.
        /// </summary>
        internal void DetachTicket(TicketItem ticket)
        {
            _tickets.Remove(ticket);
        }

        /// <summary>
        /// Needs a current ticket, whose DescuentoGeneral is passed to the dialog.
        /// </summary>
        public void DescuentoGeneral()
        {
            DescuentoGeneral win = new DescuentoGeneral(CurrentTicket.DescuentoGeneral);
            win.CustomShowDialog();
        }
    }
}
