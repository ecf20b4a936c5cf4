/*
 * Handles the sales side of the till: it builds a tax invoice from a customer's receipts, creates
 * and edits quotes and copies a quote into a new receipt, and works out receipt line totals, tax
 * and the general discount. It also reports a closed till, either as an HTML email built from an
 * XSL template or as an SMS sent to administrators. Invoice creation and quote conversion write
 * all their rows inside a TransactionScope, so the header, the lines and the links between them
 * are stored together or not at all. Database access goes through the *RowDAL classes and the
 * stored-procedure wrapper SPs.
 */
using ixsaNex.Pridabex.Data;
using ixsaNex.Pridabex.Data.Entities;
using ixsaNex.Pridabex.DalCompact;
using Pridabex.Services.Client.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Transactions;

namespace ixsaNex.Pridabex.Biz
{
    public partial class VentaService : CommonService, IVenta
    {
        #region Facturas

        /// <summary>
        /// Builds one invoice from receipts that have not been invoiced and that belong to a single
        /// customer, then returns the new FacturaID. Everything is checked before any write. If a
        /// check fails, an InvalidOperationException is thrown and nothing is stored.
        /// </summary>
        public FacturaRowKey AddFactura(List<TicketRowKey> listTicket, EmpleadoRowKey empleadoKey, DateTime fecha)
        {
            FacturaRowKey key;
            Factura factura = null;

            // Loads each receipt only once. If a key appears twice in listTicket, the second copy
            // is skipped, so listaTickets ends up shorter and the "not found" check below rejects
            // the call.
            List<Ticket> listaTickets = new List<Ticket>();
            foreach (var ticketKey in listTicket)
            {
                if (listaTickets.Where(t => t.TicketID.Equals(ticketKey.TicketID)).Count() == 0)
                {
                    Ticket t = GetTicket(ticketKey);
                    listaTickets.Add(t);
                }
            }

            // The customer comes from the first receipt. It is loaded before the checks and stays
            // null when no receipt was loaded, which leads to the "no customer" error. The check
            // that all receipts share one customer only runs later, after the address checks.
            ClienteRow cliente = null;
            if (listaTickets.Count > 0)
            {
                cliente = new ClienteRow();
                var clienteId = listaTickets.Select(t => t.ClienteID).FirstOrDefault();
                ClienteRowDAL.Get(new ClienteRowKey() { ClienteID = clienteId }, cliente);
            }

            if (listTicket.Count == 0)
            {
                throw new InvalidOperationException("No se ha seleccionado ningún ticket.");
            }
            if (listTicket.Count != listaTickets.Count)
            {
                throw new InvalidOperationException("No se han encontrado uno o más tickets.");
            }
            if (listaTickets.Any(t => t.FacturaID != null))
            {
                throw new InvalidOperationException("Uno o más tickets ya estan incluidos en una factura.");
            }
            if (cliente == null)
            {
                throw new InvalidOperationException("No existe el cliente seleccionado.");
            }
            if (string.IsNullOrEmpty(cliente.Nif))
            {
                throw new InvalidOperationException("El identificador fiscal del cliente no está disponible.");
            }
            if (String.IsNullOrEmpty(cliente.Domicilio) || String.IsNullOrEmpty(cliente.Cp) || String.IsNullOrEmpty(cliente.Poblacion) || String.IsNullOrEmpty(cliente.Provincia))
            {
                throw new InvalidOperationException("La dirección del cliente no está disponible.");
            }
            if (listaTickets.Select(t => t.ClienteID).Distinct().Count() > 1)
            {
                throw new InvalidOperationException("Los tickets pertenecen a más de un cliente.");
            }

            // Invoices must be in date order within a year. A date earlier than the latest invoice
            // date of fecha's year is refused. Stored invoice dates have no time part (see
            // FechaHora below), so an invoice already made on the same day never blocks this one.
            DateTime? curFechaYearFac = GetLastDateFromFactura(fecha.Year);
            if (curFechaYearFac.HasValue && curFechaYearFac.Value > fecha)
            {
                throw new InvalidOperationException("La fecha indicada es anterior a la última fecha de Facturación.");
            }
           
            string facturaCode = SPs.GetNextFacturaCode(fecha);

            factura = new Factura();
            factura.EmpleadoID = empleadoKey.EmpleadoID;
            factura.ClienteID = cliente.ClienteID;
            // Copies the customer's name, tax id and address onto the invoice, so the invoice
            // keeps the values it had when it was issued. Trim removes the space left when
            // Apellidos is empty.
            factura.ClienteNombreApellidos = string.Format("{0} {1}", cliente.Nombre, cliente.Apellidos).Trim();
            factura.ClienteNif = cliente.Nif;
            factura.ClienteDomicilio = cliente.Domicilio;
            factura.ClienteCP = cliente.Cp;
            factura.ClienteProvincia = cliente.Provincia;
            factura.ClientePoblacion = cliente.Poblacion;
            factura.FechaHora = fecha.Date;
            factura.FacturaCode = facturaCode;
            // The invoice total and tax are the sums of the stored line values (TotalLinea and
            // TotalImpuesto) of every receipt. They are not recalculated here.
            factura.Total = listaTickets.Sum(t => t.Lineas.Sum(tl => tl.TotalLinea));
            factura.ImporteImpuesto = listaTickets.Sum(t => t.Lineas.Sum(tl => tl.TotalImpuesto));
            factura.TicketsKey = listTicket;
            factura.Lineas = new List<FacturaLinea>();

            // Fills factura.Lineas from the receipts before the transaction opens. Only in-memory
            // objects are built at this point.
            this.AddFactura_ProcessLines(factura, listaTickets);

            // All inserts and updates share one transaction with a 30-minute timeout. If any step
            // throws before Complete, the invoice, its lines and the receipt links are all rolled
            // back.
            using (var transactionScope = new TransactionScope(TransactionScopeOption.Required, new TimeSpan(0, 30, 0)))
            {
                // The header is inserted first because the insert fills factura.FacturaID, and the
                // lines and receipts need that value.
                FacturaRowDAL.Insert(factura);
                foreach (var lin in factura.Lineas)
                {
                    lin.FacturaID = factura.FacturaID;
                    FacturaLineaRowDAL.Insert(lin);
                }
                foreach (var ticketKey in factura.TicketsKey)
                {
                    // Marks each receipt as invoiced. This is the FacturaID that the "already
                    // invoiced" check tests on later calls.
                    Update("Ticket", "FacturaID", factura.FacturaID, "TicketID", ticketKey.TicketID);
                }
                transactionScope.Complete();
            }

            key = new FacturaRowKey();
            key.FacturaID = factura.FacturaID;

            return key;
        }

        /// <summary>
        /// Searches invoices in a date range. If no end date is given, the current time is used. An
        /// end date earlier than the start date throws ArgumentException.
        /// </summary>
        public List<FacturaSearchResult> SearchFactura(string nombreCliente, string nifCliente, string facturaCode, DateTime fechaInicial, DateTime? fechaFinal)
        {
            if (fechaFinal != null && fechaFinal < fechaInicial)
            {
                throw new ArgumentException("La fecha inicial es posterior a la final");
            }
            if (fechaFinal == null)
            {
                fechaFinal = DateTime.Now;
            }
            return SPs.SearchFactura(nombreCliente, nifCliente, facturaCode, fechaInicial, fechaFinal.Value);
        }

        public DateTime GetLastDateFromFactura(int year)
        {
            return SPs.GetLastDateFromFactura(year);
        }

        #endregion

        #region Presupuestos

        /// <summary>
        /// Creates an empty quote header. Any incoming id is reset so that the insert assigns a new
        /// one, and totals and the general discount start at zero.
        /// </summary>
        public void AddPresupuesto(PresupuestoRow data, out PresupuestoRowKey key)
        {
            key = new PresupuestoRowKey();
            data.PresupuestoID = 0;

            // An unset date (DateTime.MinValue) is replaced by the current time. This happens
            // before the code is generated, because the code is based on this date.
            if (data.Fecha == DateTime.MinValue)
            {
                data.Fecha = DateTime.Now;
            }

            //Añade codigo de presupuesto
            data.PresupuestoCode = SPs.GetNextPresupuestoCode(data.Fecha);

            data.Total = data.ImporteImpuesto = 0;
            data.DescuentoGeneral = 0;
            PresupuestoRowDAL.Insert(data);

            key.PresupuestoID = data.PresupuestoID;
        }

        public void DeletePresupuesto(PresupuestoRowKey key)
        {
            PresupuestoRowDAL.Delete(key);
        }

        /// <summary>
        /// Inserts one quote line as given, with no recalculation. The key is read after the
        /// insert, which sets PresupuestoLineaID.
        /// </summary>
        public void AddPresupuestoLinea(PresupuestoLineaRow data, out PresupuestoLineaRowKey key)
        {
            key = new PresupuestoLineaRowKey();

            PresupuestoLineaRowDAL.Insert(data);

            key.PresupuestoLineaID = data.PresupuestoLineaID;
        }

        /// <summary>
        /// Loads a quote header and its lines, then attaches each line's item. Only one item is
        /// loaded per line, checked in the order product, service, bono. A line with none of the
        /// three ids keeps no item.
        /// </summary>
        public Presupuesto GetPresupuesto(PresupuestoRowKey key)
        {
            Presupuesto data = new Presupuesto();
            PresupuestoRowDAL.Get(key, data);

            data.Lineas = SPs.GetPresupuestoLineas(key.PresupuestoID);

            foreach (var linea in data.Lineas)
            {
                if (linea.ProductoID != null)
                {
                    ProductoRowKey k = new ProductoRowKey();
                    k.ProductoID = linea.ProductoID.Value;

                    linea.Producto = new ProductoRow();
                    ProductoRowDAL.Get(k, linea.Producto);
                }
                else if (linea.ServicioID != null)
                {
                    ServicioRowKey k = new ServicioRowKey();
                    k.ServicioID = linea.ServicioID.Value;

                    linea.Servicio = new ServicioRow();
                    ServicioRowDAL.Get(k, linea.Servicio);
                }
                else if (linea.BonoID != null)
                {
                    BonoRowKey k = new BonoRowKey();
                    k.BonoID = linea.BonoID.Value;

                    linea.Bono = new BonoRow();
                    BonoRowDAL.Get(k, linea.Bono);
                }
            }

            return data;
        }

        public void DeletePresupuestoLinea(PresupuestoLineaRowKey key)
        {
            PresupuestoLineaRowDAL.Delete(key);
        }

        /// <summary>
        /// Copies a quote into a new open receipt on the given till and marks the quote as
        /// converted. The receipt and every line are created, and the quote is updated, in one
        /// transaction.
        /// </summary>
        public TicketRowKey PresupuestoToTicket(PresupuestoRowKey key, EmpleadoRowKey empleadoKey, CajaRowKey cajaKey)
        {
            Presupuesto presupuesto = this.GetPresupuesto(key);
            if (presupuesto == null)
            {
                return null;
            }

            using (var transactionScope = new TransactionScope(TransactionScopeOption.Required))
            {
                // The receipt is dated now, not with the quote date. It keeps the quote's general
                // discount.
                TicketRow ticket = new TicketRow() { CajaID = cajaKey.CajaID, ClienteID = presupuesto.ClienteID, EmpleadoID = empleadoKey.EmpleadoID, Cancelado = false, Cerrado = false, FechaHora = DateTime.Now, FechaHoraCreacion = DateTime.Now, DescuentoGeneral = presupuesto.DescuentoGeneral };
                TicketRowKey ticketKey = new TicketRowKey();
                this.AddTicket(ticket, out ticketKey);
                ticket.DescuentoGeneral = presupuesto.DescuentoGeneral;
                TicketRowDAL.Update(ticket);
                foreach (var linea in presupuesto.Lineas)
                {
                    // Each line's amounts (Pvp, discount, tax rate, TotalLinea, TotalImpuesto) are
                    // copied exactly as stored on the quote line. The employee is the one doing
                    // the conversion, not the one who made the quote.
                    TicketLineaRow lineaData = new TicketLineaRow() { TicketID = ticketKey.TicketID, Bonificacion = linea.Bonificacion, Cantidad = linea.Cantidad, Descuento = linea.Descuento, EmpleadoID = empleadoKey.EmpleadoID, ProductoID = linea.ProductoID, ServicioID = linea.ServicioID, BonoID = linea.BonoID, PorcImpuesto = linea.PorcImpuesto, Pvp = linea.Pvp, TotalImpuesto = linea.TotalImpuesto, TotalLinea = linea.TotalLinea };
                    TicketLineaRowKey lineaKey = new TicketLineaRowKey();
                    this.AddTicketLinea(lineaData, out lineaKey);
                }

                // Storing TicketID and EmpleadoTicketID on the quote links it to the receipt that
                // was created.
                presupuesto.TicketID = ticketKey.TicketID;
                presupuesto.EmpleadoTicketID = empleadoKey.EmpleadoID;
                PresupuestoRowDAL.Update(presupuesto);

                // Complete is called before the return. Leaving the using block then commits, and
                // the key is only handed back after the whole copy is stored.
                transactionScope.Complete();

                return ticketKey;
            }
        }

        public List<PresupuestoSearchResult> SearchPresupuesto(Guid clienteID, string presupuestoCode, DateTime? fechaInicial, DateTime? fechaFinal)
        {
            return SPs.SearchPresupuesto(clienteID, presupuestoCode, fechaInicial, fechaFinal);
        }

        #endregion

        /// <summary>
        /// Sends the till-closing SMS to administrators when system parameter 35 is on. The call
        /// does not wait for sending to finish.
        /// </summary>
        private async void SendSMSCajaCierre(CajaHistoricoRow hist)
        {
            //Comprueba el parámetro de sistema que indica que se deben notificar.
            SistemaService sBiz = new SistemaService();
            ParametroSistemaRow param = sBiz.GetParametroSistema(35);

            // The parameter counts as on only when its value is exactly "True" or "1". Any other
            // text, including "true", counts as off.
            if (param.Valor == "True" || param.Valor == "1") //False == "0", true == "True" or "1"
            {
                await Task.Factory.StartNew(async () =>
                {
                    var empleados = SPs.GetEmpleados();
                    // The message body is built once and sent the same to every recipient.
                    var msgbody = GetBodySmsCierreCaja(hist);

                    //envía sms a los administradores
                    if (empleados.Count > 0)
                    {
                        // Recipients are employees who are active, not deleted, have
                        // PerfilSeguridadID 1 and have a non-empty mobile number.
                        foreach (var administrador in empleados.Where(empleado => empleado.Activo && !empleado.Eliminado && empleado.PerfilSeguridadID == 1 &&
                            empleado.TelefonoMovil != null && empleado.TelefonoMovil.Length > 0))
                        {
                            // A failure for one recipient is caught and dropped, so the loop moves
                            // on to the next administrator. No error reaches the caller.
                            try
                            {
                                NotificationService biz = new NotificationService();
                                await biz.SendSMSAsync(msgbody, administrador.TelefonoMovil);
                            }
                            catch (NetworkException) { }
                            catch (SmsCreditException) { }
                            catch { }
                        }
                    }
                    return;
                }
                );       
            }
        }

        /// <summary>
        /// Builds the till-closing statistics email from the history row and the till's figures for
        /// its open-to-close period, then sends it as HTML to the address in the UserMail
        /// parameter.
        /// </summary>
        public void SendEmailCaja(CajaHistoricoRow cHist)
        {
            //Enviar las stats al mail
            //Obtenemos los datos básicos de la empresa
            Dictionary<string, string> mailKeyValues = new Dictionary<string, string>()
            {
                {"fechaInicio", cHist.FechaInicio.ToString("dd/MM/yyyy, HH:mm:ss") },
                {"fechaCierre", cHist.FechaCierre.HasValue ? cHist.FechaCierre.Value.ToString("dd/MM/yyyy, HH:mm:ss") : string.Empty },
            };


            // The company details fill the template header. The postcode and city share the "cp"
            // key, separated by spaces.
            var empresa = new SistemaService().GetEmpresa();
            mailKeyValues.Add("nombre", empresa.Nombre);
            mailKeyValues.Add("cif", empresa.Cif);
            mailKeyValues.Add("direccion", empresa.Direccion);
            mailKeyValues.Add("cp", empresa.Cp + "     " + empresa.Ciudad);
            mailKeyValues.Add("telefono", empresa.Telefono);

            mailKeyValues.Add("CajaHistorico", cHist.CajaHistoricoID.ToString());

            EmpleadoRowKey empl = new EmpleadoRowKey() { EmpleadoID = cHist.EmpleadoInicioID };
            EmpleadoRow empleado = new CentroService().GetEmpleado(empl);
            mailKeyValues.Add("EmpleadoInicio", string.Format("{0} {1}", empleado.Nombre, empleado.Apellidos));

            mailKeyValues.Add("FondoCajaInicio", cHist.FondoCajaInicio.ToString("c"));
            // EmpleadoCierreID.Value throws when the row has no closing employee, so this should
            // only be called for a till that has been closed.
            empl = new EmpleadoRowKey() { EmpleadoID = cHist.EmpleadoCierreID.Value };
            empleado = new CentroService().GetEmpleado(empl);
            mailKeyValues.Add("EmpleadoCierre", string.Format("{0} {1}", empleado.Nombre, empleado.Apellidos));

            // Amounts use the "c" format, so the currency symbol and separators follow the current
            // culture. A missing closing cash float is shown as an empty string.
            mailKeyValues.Add("FondoCajaCierre", cHist.FondoCajaCierre.HasValue ? cHist.FondoCajaCierre.Value.ToString("c") : string.Empty);
            //Movimientos
            CajaInfo info = GetCajaInfo(new CajaRowKey() { CajaID = cHist.CajaID }, cHist.FechaInicio, cHist.FechaCierre);

            mailKeyValues.Add("TotalEfectivo", info.TotalEfectivo.ToString("c"));
            mailKeyValues.Add("TotalTarjeta", info.TotalTarjeta.ToString("c"));
            mailKeyValues.Add("TotalSaldos", info.TotalSaldos.ToString("c"));
            mailKeyValues.Add("TotalPuntos", info.TotalPuntos.ToString("c"));
            mailKeyValues.Add("TotalOtros", info.TotalOtros.ToString("c"));
            mailKeyValues.Add("TotalInvitaciones", info.TotalInvitaciones.ToString("c"));
            mailKeyValues.Add("TotalEntregaCuentaEfectivo", info.TotalEntregaCuentaEfectivo.ToString("c"));
            mailKeyValues.Add("TotalCaja", info.TotalIngresoRetiradaEfectivo.ToString("c"));
            mailKeyValues.Add("TotalEntregaCuentaTarjeta", info.TotalEntregaCuentaTarjeta.ToString("c"));
            //Ventas
            mailKeyValues.Add("TotalVentas", info.TotalVentas.ToString("c"));
            mailKeyValues.Add("NumTicket", info.NumTicket.ToString());
            mailKeyValues.Add("TicketMedio", info.TicketMedio.ToString("c"));
            mailKeyValues.Add("NumTicketCancelados", info.NumTicketCancelados.ToString());
            // The product, service and bono shares arrive as fractions. Multiplying by 100 and
            // using "0.##" turns, for example, 0.4567 into "45.67" and 0.5 into "50".
            mailKeyValues.Add("TotalProductosPorcentaje", (info.TotalProductosPorcentaje * 100).ToString("0.##"));
            mailKeyValues.Add("TotalServiciosPorcentaje", (info.TotalServiciosPorcentaje * 100).ToString("0.##"));
            mailKeyValues.Add("TotalBonosPorcentaje", (info.TotalBonosPorcentaje * 100).ToString("0.##"));
            
            var bizNotification = new NotificationService();
            // The dictionary keys must match the names the MailCaja XSL template expects.
            var mail = bizNotification.CreateNotificationFromXsl(mailKeyValues, Properties.Resources.MailCaja);

            string to = ParameterManager.GetParametro<string>(Parameters.UserMail, true);
            // When no address is configured, nothing is sent. A send error is caught and not
            // passed on to the caller.
            if (!String.IsNullOrEmpty(to))
            {
                try
                {
                    bizNotification.SendHtml(to, "Estadísticas caja " + cHist.FechaInicio.ToString("dd/MM/yyyy, HH:mm:ss"), mail);
                }
                catch { }
            }
        }

        /// <summary>
        /// Builds the SMS text from the SmsCierreCaja template. The till figures are fetched with
        /// no till key, using only the period's start and end times.
        /// </summary>
        private static string GetBodySmsCierreCaja(CajaHistoricoRow hist)
        {
            VentaService biz = new VentaService();
            var caja = biz.GetCajaInfo(null, hist.FechaInicio, hist.FechaCierre);

            var mailKeyValues = new Dictionary<string, string>();

            // Amounts are written with two decimals followed by the ISO currency code of the
            // current region, for example "125.50 EUR". Points and receipt counts are written as
            // plain numbers.
            var currency = System.Globalization.RegionInfo.CurrentRegion.ISOCurrencySymbol;

            mailKeyValues.Add("fechaInicio", hist.FechaInicio.ToString("dd/MM/yyyy, HH:mm:ss"));
            // The fechaCierre key is only added when a closing time exists. In that case the
            // template gets no value for it.
            if (hist.FechaCierre.HasValue) mailKeyValues.Add("fechaCierre", hist.FechaCierre.Value.ToString("dd/MM/yyyy, HH:mm:ss"));

            mailKeyValues.Add("totalCaja",  string.Format("{0:f2} {1}", caja.TotalCaja, currency));
            mailKeyValues.Add("efectivoVentas", string.Format("{0:f2} {1}", caja.TotalEfectivo, currency));
            mailKeyValues.Add("entregaCuenta", string.Format("{0:f2} {1}", caja.TotalEntregaCuentaEfectivo, currency));            
            mailKeyValues.Add("movCaja", string.Format("{0:f2} {1}", caja.TotalIngresoRetiradaEfectivo, currency));
            mailKeyValues.Add("totalVentas", string.Format("{0:f2} {1}", caja.TotalVentas, currency));
            mailKeyValues.Add("efectivo", string.Format("{0:f2} {1}", caja.TotalEfectivo, currency));
            mailKeyValues.Add("tarjeta", string.Format("{0:f2} {1}", caja.TotalTarjeta, currency));
            mailKeyValues.Add("aCredito", string.Format("{0:f2} {1}", caja.TotalSaldos, currency));
            mailKeyValues.Add("otros", string.Format("{0:f2} {1}", caja.TotalOtros, currency));
            mailKeyValues.Add("invitaciones", string.Format("{0:f2} {1}", caja.TotalInvitaciones, currency));
            mailKeyValues.Add("puntos", caja.TotalPuntos.ToString());
            mailKeyValues.Add("numTickets", caja.NumTicket.ToString());
            mailKeyValues.Add("numTicketsC", caja.NumTicketCancelados.ToString());
            mailKeyValues.Add("vProd", string.Format("{0:f2} {1}", caja.TotalProductos, currency));
            mailKeyValues.Add("vServ", string.Format("{0:f2} {1}", caja.TotalServicios, currency));
            mailKeyValues.Add("vBono", string.Format("{0:f2} {1}", caja.TotalBonos, currency));
            
            var bizNot = new NotificationService();
            return bizNot.CreateNotificationFromXsl(mailKeyValues, Properties.Resources.SmsCierreCaja);
        }

        /// <summary>
        /// Works out each line's total and tax, spreads the receipt's general discount over the
        /// lines, and sets the receipt totals. All amounts already include tax.
        /// </summary>
        internal void CloseTicket_ProcessLines(Ticket ticket)
        {
            //Calculate total without discount
            ticket.Lineas.ForEach(tl => 
            {
                // Units charged are Cantidad minus Bonificacion. The unit price after the line
                // discount is rounded to cents (banker's rounding). For example, 3 units with 1
                // free, Pvp 10.00 and 15% off give 2 × 8.50 = 17.00.
                tl.TotalLineaOriginal = (decimal)(tl.Cantidad - tl.Bonificacion) *
                                        decimal.Round(tl.Pvp * (decimal.One - ((decimal)tl.Descuento / 100m)), 2, MidpointRounding.ToEven);
            });
            //Calculate IVA sin descuento
            ticket.Lineas.ForEach(tl => 
            {
                // Takes the tax out of a price that already includes it: total × rate / (rate +
                // 100). At 21%, 17.00 × 21 / 121 = 2.9504, which is stored as 2.95.
                tl.TotalImpuesto = decimal.Round(tl.TotalLineaOriginal * (decimal)tl.PorcImpuesto / ((decimal)tl.PorcImpuesto + 100), 2, MidpointRounding.ToEven);
            });            
            ticket.Lineas.ForEach(tl =>
            {                
                // With no general discount, each line's final total is its total after the line
                // discount.
                tl.TotalLinea = tl.TotalLineaOriginal;
            });

            //Calculate Descuento General
            if (ticket.DescuentoGeneral != 0)
            {
                decimal totalOriginal = ticket.Lineas.Sum(tl => tl.TotalLineaOriginal);

                // The discount amount is worked out once on the summed total and rounded to cents.
                // The receipt total is fixed from this figure, and the lines are then made to add
                // up to it.
                decimal importeDescuentoGeneral = decimal.Round(totalOriginal * (decimal)ticket.DescuentoGeneral / 100m, 2, MidpointRounding.ToEven);//Descuento también aplicado al total parcial de las líneas

                ticket.Total = totalOriginal - importeDescuentoGeneral; //Total con el descuento general aplicado

                //Aplicamos la parte proporcional del descuento general a cada línea
                decimal totalLineaReal = 0;
                foreach (var linea in ticket.Lineas)
                {
                    // Each line is reduced by the same percentage and rounded on its own, and its
                    // tax is recalculated from the reduced total.
                    linea.TotalLinea = decimal.Round(linea.TotalLineaOriginal - (linea.TotalLineaOriginal * (decimal)ticket.DescuentoGeneral / 100m), 2, MidpointRounding.ToEven);
                    linea.TotalImpuesto = decimal.Round(linea.TotalLinea * (decimal)linea.PorcImpuesto / ((decimal)linea.PorcImpuesto + 100), 2, MidpointRounding.ToEven);
                    totalLineaReal += linea.TotalLinea;
                }

                //Si hay alguna diferencia por redondeos, añadimos las unidades de mas o menos a la última línea del ticket
                decimal diff = totalLineaReal - ticket.Total;
                if (diff != 0)
                {
                    var lastLinea = ticket.Lineas.LastOrDefault();
                    if (lastLinea != null)
                    {
                        lastLinea.TotalLinea -= diff;
                        lastLinea.TotalImpuesto = decimal.Round(lastLinea.TotalLinea * (decimal)lastLinea.PorcImpuesto / ((decimal)lastLinea.PorcImpuesto + 100), 2, MidpointRounding.ToEven);
                    }
                }
            }

            // The totals are summed again from the lines. With a general discount this gives the
            // same total worked out above, and the tax becomes the sum of the per-line tax
            // amounts.
            ticket.Total = ticket.Lineas.Sum(linea => linea.TotalLinea);
            ticket.ImporteImpuesto = ticket.Lineas.Sum(linea => linea.TotalImpuesto);
        }
    }
}
