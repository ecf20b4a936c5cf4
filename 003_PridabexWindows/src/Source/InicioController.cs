/*
 * Drives the home screen. The view is built lazily on first access to Content, gets a fresh
 * InicioData as its data context, and has two handlers wired to it. Double-clicking an appointment
 * with no ticket only goes ahead while the last cash session is open. It then finds or creates the
 * client, picks an employee and switches to the sales screen. There it opens or reuses a ticket,
 * warns about a negative or positive balance, and adds the appointment's services as lines.
 * Finally it links the ticket back to the agenda row and invalidates today's appointments cache.
 * Tile state changes resize the tile's fluid content.
 */
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Cache;
using Pridabex.Windows.Source;
using System;
using System.Collections.Generic;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Telerik.Windows;
using Telerik.Windows.Controls;

namespace Pridabex.Windows.Source
{
    class InicioController : BaseController
    {
        private Inicio _content;
        private InicioData _data;

        /// <summary>
        /// Built only on the first read and cached afterwards, so the view, its data context and
        /// both event subscriptions are created exactly once.
        /// </summary>
        public override Control Content
        {
            get
            {
                if (_content == null)
                {
                    _content = new Inicio();

                    _data = new InicioData();

                    _content.DataContext = _data;
                    _content.lstCitas2c.MouseDoubleClick += LstCitasMouseDoubleClick;
                    _content.RadTileViewInicio.TileStateChanged += RadTileViewInicioTileStateChanged;
                }

                return _content;
            }
        }

        protected override void OnActivate(Dictionary<string, object> data)
        {
            base.OnActivate(data);
            // _content is assigned only by the Content getter, so this relies on Content having
            // been read before activation. The demo label is shown when the license check fails.
            if (!Service.Licensing.IsValid())
                _content.lblVersionDemo.Visibility = System.Windows.Visibility.Visible;
        }

        #region Events

        //----------------------------------------------------------------
        void LstCitasMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Any exception ends the handler with its message; steps already done (a client
            // created, an agenda row updated) stay as they are.
            try
            {
                // Appointments cannot become tickets unless the most recent cash record is still
                // open (see CheckIfCajaOpened).
                if (!CheckIfCajaOpened())
                    MessageBoxPridaBex.Show("No se puede realizar el ticket. La caja esta cerrada.", "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                else
                {
                    TicketManager ticketManager;
                    ListBox listBox = sender as ListBox;
                    if (listBox != null && listBox.SelectedItem != null)
                    {
                        // The selected item is cast to Citas, and an appointment that already
                        // carries a TicketID is ignored. A cast failure falls to the outer catch
                        // and is shown as a message.
                        if (!((Citas)listBox.SelectedItem).TicketID.HasValue)
                        {
                            List<ServicioFotoSearchResult> lstServicios;
                            EmpleadoRowKey empleadoRowInicial;

                            Citas citaSelected = (Citas)listBox.SelectedItem;

                            // Starts as the appointment's client; it is replaced below when that
                            // client has an empty Guid.
                            ClienteRowKey clienteRowKey = new ClienteRowKey { ClienteID = citaSelected.Client.ClienteID };

                            //---- Si la cita es de un cliente que no esta en la base de datos se crea.
                            if (citaSelected.Client.ClienteID == Guid.Empty)
                            {
                                // With no name, the generic "varios" client is used.
                                // Parameters.Default.Sexo true picks the men's constant and false
                                // picks the women's. The same flag, inverted, sets SexoMujer on a
                                // newly created client.
                                if (String.IsNullOrEmpty(citaSelected.Client.Nombre))
                                {
                                    if (Parameters.Default.Sexo)
                                        clienteRowKey.ClienteID = Source.Base.Const.ClienteVariosHombre;
                                    else
                                        clienteRowKey.ClienteID = Source.Base.Const.ClienteVariosMujer;
                                }
                                else
                                {
                                    var newCliente = new Cliente
                                    {
                                        Nombre = citaSelected.Client.Nombre,
                                        Apellidos = citaSelected.Client.Apellidos ?? String.Empty,
                                        SexoMujer = !Parameters.Default.Sexo,
                                        Saldo = 0,
                                        Puntos = 0,
                                        Activo = true,
                                        FacebookLinked = false,
                                        TwitterLinked = false,
                                        FechaCreacion = DateTime.Now
                                    };

                                    // AddCliente returns the new key through the out parameter.
                                    // The agenda row is then pointed at that client, so the
                                    // appointment no longer refers to an unsaved client.
                                    Service.Venta.AddCliente(newCliente, out clienteRowKey);
                                    Service.Common.Update("Agenda", "clienteID", clienteRowKey.ClienteID, "agendaID", Convert.ToInt32(citaSelected.AgendaID));
                                }
                            }

                            //---- El Empleado, en caso de que no este especificado, cogemos el de la cita.
                            empleadoRowInicial = new EmpleadoRowKey();
                            lstServicios = new List<ServicioFotoSearchResult>();

                            // Employee fallback order: the appointment's resource, then the
                            // logged-in employee, then the configured sales employee GUID. If
                            // constructing that GUID throws (null or malformed text), the ticket
                            // manager's current employee is used instead.
                            if (citaSelected.RecursoID.HasValue)
                                empleadoRowInicial.EmpleadoID = citaSelected.RecursoID.Value;
                            else if (Security.Current != null)
                                empleadoRowInicial.EmpleadoID = Security.Current.EmpleadoID;
                            else
                            {
                                try
                                {
                                    empleadoRowInicial.EmpleadoID = new Guid(Parameters.Default.EmpleadoVentas);
                                }
                                catch
                                {
                                    empleadoRowInicial.EmpleadoID = TicketManager.Current.EmpleadoManager.CurrentKey.EmpleadoID;
                                }
                            }

                            //---- Buscamos los servicios de esa cita.
                            foreach (AgendaServiciosRow agendaServicios in Service.Centro.GetServiciosByAgendaID(new AgendaRowKey { AgendaID = citaSelected.AgendaID.Value }))
                            {
                                var service = new ServicioFotoSearchResult();
                                service.ServicioID = agendaServicios.ServicioID;
                                lstServicios.Add(service);
                            }

                            //---- Mostramos la pantalla de ventas.
                            var data = new Dictionary<string, object>();

                            // An empty employee ID is not passed, so the sales screen receives no
                            // "empleadoID" entry.
                            if (empleadoRowInicial.EmpleadoID != Guid.Empty)
                                data.Add("empleadoID", empleadoRowInicial.EmpleadoID);

                            // The sales screen is shown first, and only afterwards is the ticket
                            // manager asked for the ticket to use.
                            PantallaController.Show(typeof(VentaController), data);

                            ticketManager = TicketManager.Current.SelectCitaInicio();

                            if (ticketManager.CurrentTicket != null)
                            {
                                // Generic clients always get a new ticket. A named client gets one
                                // only when the current ticket belongs to someone else. If
                                // AddTicket returns false, the handler stops before adding lines
                                // or linking the agenda.
                                if (clienteRowKey.ClienteID.Equals(Source.Base.Const.ClienteVariosHombre) || clienteRowKey.ClienteID.Equals(Source.Base.Const.ClienteVariosMujer))
                                {
                                    //---- Si el ticket actual es un cliente varios nunca te pregunta y lo cambia.
                                    if (!ticketManager.AddTicket(clienteRowKey))
                                        return;
                                }
                                else
                                {
                                    //---- El cliente es distinto al que queremos añadir.
                                    if (!ticketManager.CurrentTicket.Cliente.ClienteID.Equals(clienteRowKey.ClienteID))
                                    {
                                        if (!ticketManager.AddTicket(clienteRowKey))
                                            return;
                                    }
                                }
                            }
                            else
                            {
                                if (!ticketManager.AddTicket(clienteRowKey))
                                    return;
                            }

                            // The client is reloaded by key so the balance checks use the stored
                            // values, including those of a client created just above.
                            Cliente clienteItem = Service.Venta.GetCliente(clienteRowKey);

                            //---- Comprobar si el cliente es moroso.
                            if (clienteItem.Saldo.HasValue && clienteItem.Saldo.Value < 0)
                            {
                                // A negative balance is shown as a positive debt. For example, a
                                // Saldo of -25.50 is formatted from 0 - (-25.50) = 25.50 using the
                                // current culture's currency format.
                                MessageBoxPridaBex.Show(
                                    String.Format(Localization.TextResources.InfoClienteMoroso, clienteItem.Nombre, clienteItem.Apellidos, (0 - clienteItem.Saldo.Value).ToString("c")),
                                    "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                            }

                            // ----- Comrpobamos si tiene saldo a favor.
                            if (clienteItem.Saldo.HasValue && clienteItem.Saldo.Value > 0)
                            {
                                MessageBoxPridaBex.Show(String.Format(Localization.TextResources.InfoClienteCuenta, clienteItem.Nombre, clienteItem.Apellidos, clienteItem.Saldo.Value.ToString("c")), "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                            }

                            if (empleadoRowInicial != null)
                            {
                                // If all fallbacks left an empty ID, the logged-in employee is
                                // used. This dereferences Security.Current, and any exception goes
                                // to the outer catch.
                                if (empleadoRowInicial.EmpleadoID == Guid.Empty)
                                    empleadoRowInicial = new EmpleadoRowKey { EmpleadoID = Security.Current.EmpleadoID };
                            }

                            //---- Las citas solo tienen los servicios no los productos
                            foreach (ServicioFotoSearchResult servicio in lstServicios)
                                TicketManager.Current.CurrentTicket.AddLinea(servicio.ServicioID, 1, null, empleadoRowInicial);

                            //---- Actualizamos la cita
                            int? agendaID = new int?(citaSelected.AgendaID.Value);

                            // Writing the ticket ID into the agenda row, and then invalidating
                            // today's appointments cache, lets reloaded appointment data carry the
                            // TicketID, so the HasValue guard above skips this appointment
                            // afterwards.
                            if (agendaID != null)
                                Service.Common.Update("Agenda", "ticketID", TicketManager.Current.CurrentTicket.TicketID, "agendaID", agendaID.Value);

                            //---- Necesitamos invalidar la cache de la notification.
                            NotificationHoyCache.InvalidateCitasHoy();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message is shown. Earlier steps such as creating a client or adding
                // ticket lines are not rolled back.
                MessageBoxPridaBex.Show(ex.Message, "Pridabex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }


        //--------------------------------------------------------------------------------------
        private bool CheckIfCajaOpened()
        {
            // Returns false when there is no cash record at all. Otherwise it returns true only
            // while the latest record has no closing date.
            CajaHistoricoRow ultimaCaja = Service.Venta.GetUltimoCajaHistorico(null);
            //---- La ultima caja no tiene fecha de cierre
            if (ultimaCaja != null) return ultimaCaja.FechaCierre.HasValue == false;

            return false;
        }

        //--------------------------------------------------------------------------------------
        void RadTileViewInicioTileStateChanged(object sender, RadRoutedEventArgs e)
        {
            // Acts only when the event source is a tile whose content is a RadFluidContentControl.
            // Tile states other than the three listed leave the content state unchanged.
            var tileViewItem = e.Source as RadTileViewItem;

            if (tileViewItem == null) return;
            var fluidContentControl = tileViewItem.Content as RadFluidContentControl;

            if (fluidContentControl == null) return;

            switch (tileViewItem.TileState)
            {
                //---- Tamaño grande
                case TileViewItemState.Maximized:
                    fluidContentControl.State = FluidContentControlState.Large;
                    break;
                //----Tamaño pequeño
                case TileViewItemState.Minimized:
                    fluidContentControl.State = FluidContentControlState.Small;
                    break;
                //----Tamaño normal
                case TileViewItemState.Restored:
                    fluidContentControl.State = FluidContentControlState.Normal;
                    break;
            }
        }
        #endregion
    }
}
