/*
 * Lists today's agenda entries in a dialog. When the user accepts one, it opens a ticket for that
 * appointment's client, warns about a nonzero balance, adds the services booked at that start
 * time, and writes the ticket id back to the agenda row. The constructor keeps the caller's
 * TicketManager. BtAceptarClick replaces it with TicketManager.Current.SelectCitaInicio() before
 * CreateTicket runs, and CreateTicket decides on tickets through _tk but adds lines through
 * TicketManager.Current. PagoCita only adds a ticket for the selected client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Localization;
using Pridabex.Windows.Source;
using Pridabex.Windows.Source.Base;
using System.Collections;
using Pridabex.Windows.Cache;

namespace Pridabex.Windows
{
    /// <summary>
    /// Buscar clientes con citas para cobro
    /// </summary>
    public partial class BuscarCita : Window
    {
        private readonly int _numCitas;
        // Guardamos el ticket actual del llamador
        internal TicketManager _tk;

        internal BuscarCita(TicketManager tk)
        {
            InitializeComponent();
            _tk = tk;
            var hoy = DateTime.Today;
            var empleado = new EmpleadoRowKey { EmpleadoID = Guid.Empty };
            // The range covers today from 00:00:00 to 23:59:59, and the employee key carries an
            // empty id.
            var agenda = Service.Centro.GetEntradasAgenda(empleado,
                new DateTime(hoy.Year, hoy.Month, hoy.Day, 0, 0, 0),
                new DateTime(hoy.Year, hoy.Month, hoy.Day, 23, 59, 59));
            // Counted on the raw agenda, so NumeroCitas matches the number of rows bound to the
            // list.
            _numCitas = agenda.Count;
            lstCitas.ItemsSource = BuildCitasList(agenda);
            lstCitas.SelectedItem = null;
            lstCitas.Focus();
        }

        public int NumeroCitas
        {
            get { return _numCitas; }
        }

        private static IEnumerable<Citas> BuildCitasList(IEnumerable<AgendaRow> agenda)
        {
            // ToList builds the Citas wrappers once, so the bound list does not re-run the
            // projection.
            return agenda.Select(linea => new Citas(linea)).ToList();
        }

        private void BtAceptarClick(object sender, RoutedEventArgs e)
        {
            // Without a selection nothing happens and the dialog stays open.
            if (lstCitas.SelectedItem != null)
            {
                _tk = TicketManager.Current.SelectCitaInicio();
                CreateTicket();
                // The dialog is closed with false even after a ticket was created.
                DialogResult = false;
            }
        }

        public void PagoCita()
        {
            if (lstCitas.SelectedItem != null)
            {
                var ct = (Citas) lstCitas.SelectedItem;
                var cliente = new ClienteRowKey {ClienteID = ct.Client.ClienteID};
                _tk.AddTicket(cliente);
            }
        }
        /// <summary>
        ///     Crear un ticket en la base de datos
        /// </summary>
        public void CreateTicket()
        {
            // Assumes a selection exists, which BtAceptarClick checks before calling.
            var ct = (Citas)lstCitas.SelectedItem;

            ClienteRowKey cliente = new ClienteRowKey { ClienteID = ct.Client.ClienteID };
            ClienteRow cr = Service.Venta.GetCliente(cliente);
            if (cr.Saldo != null)
            {
                if (cr.Saldo < 0)
                {
                    // A negative balance is shown as a positive amount, e.g. Saldo -25 gives 0 -
                    // (-25) = 25 formatted as currency; a zero balance shows no message.
                    MessageBoxPridaBex.Show(
                        string.Format(TextResources.InfoClienteMoroso, cr.Nombre, cr.Apellidos, (0 - cr.Saldo.Value).ToString("c")), "Pridabex",
                        System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                }
                if (cr.Saldo > 0)
                {
                    MessageBoxPridaBex.Show(
                        string.Format(TextResources.InfoClienteCuenta, cr.Nombre, cr.Apellidos, cr.Saldo.Value.ToString("c")), "Pridabex",
                        System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                }
            }
            EmpleadoRowKey empleado = new EmpleadoRowKey();
            string nombreEmpleado = string.Empty;
            // The end bound is the last millisecond of today.
            var citasEncontradasHoy = Service.Centro.CitasByCliente(cliente, DateTime.Today, DateTime.Today.AddDays(1).AddMilliseconds(-1));
            var lineasTicket = new List<ServicioRow>();
            foreach (var cita in citasEncontradasHoy)
            {
                // Hay mas de una?
                if (cita.FechaInicio.Equals(ct.FechaCita))
                {
                    foreach (var linea in Service.Centro.GetServicioByAgendaID(cita.AgendaID))
                    {
                        nombreEmpleado = cita.NombreEmpleado;
                        lineasTicket.Add(linea);
                    }
                }
            }
            // A new ticket is added when none is current, when the client is one of the two
            // generic clients, or when the current ticket is for another client; otherwise lines
            // join the current ticket.
            if (_tk.CurrentTicket != null)
            {
                if (cliente.ClienteID.Equals(Const.ClienteVariosHombre)
                    || cliente.ClienteID.Equals( Const.ClienteVariosMujer)
                    || !_tk.CurrentTicket.Cliente.ClienteID.Equals(cliente.ClienteID))
                {
                    if (!_tk.AddTicket(cliente))
                    {
                        // If AddTicket fails, no lines are added and the agenda is not linked.
                        return;
                    }
                }
            }
            else
            {
                if (!_tk.AddTicket(cliente))
                {
                    return;
                }
            }

            // Matched by exact name; with duplicate names the last active employee wins, and no
            // match leaves the id empty.
            foreach (var empleadoActivo in Service.Centro.GetEmpleadosActivos().Where(ea => ea.Nombre.Equals(nombreEmpleado)))
            {
                empleado.EmpleadoID = empleadoActivo.EmpleadoID;
            }

            // Falls back to the logged-in employee, else the cache's current employee.
            if (empleado.EmpleadoID == Guid.Empty)
            {
                if (Source.Security.Current != null)
                {
                    empleado.EmpleadoID = Source.Security.Current.EmpleadoID;
                }
                else
                {
                    empleado.EmpleadoID = ((EmpleadoRow) EmpleadoCache.Empleados.CurrentItem).EmpleadoID;
                }
            }

            foreach (ServicioRow linea in lineasTicket)
            {
                // Each booked service is added with quantity 1 to TicketManager.Current's ticket.
                TicketManager.Current.CurrentTicket.AddLinea(linea.ServicioID, 1, null, empleado);
            }
            // Enlazar la cita de la agenda con el ticket creado
            int? agendaIDUp = null;
            // If several appointments share the start time, the last one's id is linked.
            foreach (var cit in citasEncontradasHoy.Where(pcr=> pcr.FechaInicio == ct.FechaCita))
            {
                agendaIDUp = cit.AgendaID;
            }
            if (agendaIDUp != null)
            {
                Service.Common.Update("Agenda", "ticketID", TicketManager.Current.CurrentTicket.TicketID,
                    "agendaID", (int)agendaIDUp);
            }
        }
    }
}
