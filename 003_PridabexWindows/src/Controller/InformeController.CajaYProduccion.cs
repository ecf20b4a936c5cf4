/*
 * Builds the XML data behind several reports: cash summary, cash-opening history, production and
 * billing, sales, and clients grouped by origin. Each LoadReport method adds a "Documento" root to
 * the report's XmlDocument. It fills a "Cabecera" header and then a "Datos" section by calling
 * section builders in a fixed order, and appends "Datos" last. Each builder queries a service for
 * the date range and writes elements and attributes through AñadeElemento and AñadeAtributo. The
 * instance builders share the counter "datos", raising it when they write content. The static
 * statistics and per-employee builders never touch it.
 */
using ixsaNex.Pridabex.Biz;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Localization;
using Pridabex.Windows.Source;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Windows;
using System.Xml;

namespace Pridabex.Windows.Controller
{
    partial class InformeController : BaseController
    {
        /// <summary>
        /// Writes one Procedencia element per origin and nests one Cliente element for each client
        /// that the service returns for that origin and date range. Adds one to the shared datos
        /// counter per client written. It returns true when datos is above zero after the loops,
        /// and that count includes increments made earlier by other builders, so the result can be
        /// true even when this method wrote no client.
        /// </summary>
        private bool CreaProcedenciaClienteAgrupado(XmlNode nodoAbuelo, DateTime fechaInicial, DateTime fechaFinal, List<ClienteProcedenciaRow> procedencia)
        {
            bool devuelve = false;

            // The ProcedenciaClientes wrapper is written even when the origin list is empty, so
            // the caller always gets the element.
            XmlNode nodeProcedencia = AñadeElemento("ProcedenciaClientes", string.Empty, nodoAbuelo);

            foreach (var itemprocedencia  in procedencia)
            {
                XmlNode nodeProc = AñadeElemento("Procedencia", string.Empty, nodeProcedencia);
                // Formatting through "{0}" turns a null name into an empty string instead of
                // passing null to the attribute.
                AñadeAtributo("NombreProcedencia", string.Format("{0}", itemprocedencia.Nombre), nodeProc);

                XmlNode nodeProcClientes = AñadeElemento("Clientes", string.Empty, nodeProc);

                foreach (var cliente in Service.Venta.GetClientesProcedencias(itemprocedencia.ClienteProcedenciaID, fechaInicial, fechaFinal))
                {
                    XmlNode nodeClientesProcedencias = AñadeElemento("Cliente", string.Empty, nodeProcClientes);
                    // The creation date is written with the current culture's default DateTime
                    // format, so the text changes with the machine's regional settings.
                    AñadeAtributo("Creacion", string.Format("{0}", cliente.FechaCreacion), nodeClientesProcedencias);
                    // String concatenation treats a null first name or surname as empty, so the
                    // value still contains the separating space.
                    AñadeAtributo("Nombre", cliente.Nombre + " " + cliente.Apellidos, nodeClientesProcedencias);
                    // The ?? "" fallbacks here and on the next two lines guarantee every attribute
                    // gets a string even when the client has no email, mobile phone or origin
                    // name.
                    AñadeAtributo("Email", cliente.Email ?? "", nodeClientesProcedencias);
                    AñadeAtributo("Telefono", cliente.TelefonoMovil ?? "", nodeClientesProcedencias);
                    AñadeAtributo("Procedencia", itemprocedencia.Nombre ?? "", nodeClientesProcedencias);
                    datos++;
                }
            }

            if (datos > 0)
                devuelve = true;

            return devuelve;
        }

        /// <summary>
        /// The cash summary writes its sections in this order: date parameters, overall statistics,
        /// per-employee sales with pie-chart data, hourly ticket totals, and cash movements. Only
        /// the ticket and movement builders update datos.
        /// </summary>
        private void LoadReportResumenCajaXml(DateTime fechaInicial, DateTime fechaFinal, ReportRunData data)
        {
            data.Data.CreateXmlDeclaration("1.0", "utf-8", null);
            data.Data.CreateNode(XmlNodeType.Document, "Informe", string.Empty);

            // XmlDocument accepts a single root element, so this method expects data.Data to have
            // no element yet; a second AppendChild of an element would throw
            // InvalidOperationException.
            XmlNode nodeDocumento = data.Data.CreateNode(XmlNodeType.Element, "Documento", string.Empty);
            data.Data.AppendChild(nodeDocumento);

            // cabecera
            XmlNode nodeCabecera = data.Data.CreateElement("Cabecera");
            // The header carries the report title from localized resources and the name of the
            // currently logged-in user.
            this.CreaCabeceraEmpresa(nodeCabecera, TextResources.ResumenCaja, Security.Current.Nombre);
            nodeDocumento.AppendChild(nodeCabecera);

            // datosInforme
            XmlNode nodeDatos = data.Data.CreateElement("Datos");
            this.CreaParametros(nodeDatos, fechaInicial, fechaFinal);
            // CreaEstadisticas and CreaVentasPorEmpleados are static, so whatever they write never
            // raises the datos counter.
            CreaEstadisticas(nodeDatos, fechaInicial, fechaFinal);
            CreaVentasPorEmpleados(nodeDatos, fechaInicial, fechaFinal);
            this.CreaTickets(nodeDatos, fechaInicial, fechaFinal);
            this.CreaMovimientos(nodeDatos, fechaInicial, fechaFinal);

            nodeDocumento.AppendChild(nodeDatos);
        }

        /// <summary>
        /// Builds the cash-opening history report, with only the date parameters and the opening
        /// list under Datos. The header uses the same ResumenCaja title resource as the cash
        /// summary.
        /// </summary>
        private void LoadReportAperturaCaja(DateTime fechaInicial, DateTime fechaFinal, ReportRunData data)
        {
            data.Data.CreateXmlDeclaration("1.0", "utf-8", null);
            data.Data.CreateNode(XmlNodeType.Document, "Informe", string.Empty);

            XmlNode nodeDocumento = data.Data.CreateNode(XmlNodeType.Element, "Documento", string.Empty);
            data.Data.AppendChild(nodeDocumento);

            // cabecera
            XmlNode nodeCabecera = data.Data.CreateElement("Cabecera");
            this.CreaCabeceraEmpresa(nodeCabecera, TextResources.ResumenCaja, Security.Current.Nombre);
            nodeDocumento.AppendChild(nodeCabecera);

            // datosInforme
            XmlNode nodeDatos = data.Data.CreateElement("Datos");
            this.CreaParametros(nodeDatos, fechaInicial, fechaFinal);
            this.CreaListadoAperturaCaja(nodeDatos, fechaInicial, fechaFinal);
            
            nodeDocumento.AppendChild(nodeDatos);
        }

        /// <summary>
        /// Writes an AperturasCaja element with one Apertura per opening record in the range.
        /// Nothing is written and datos is not raised when the list is empty. The counter rises
        /// once for the whole section, not once per row.
        /// </summary>
        private void CreaListadoAperturaCaja(XmlNode nodoAbuelo, DateTime fechaInicial, DateTime fechaFinal)
        {
            List<CajaHistoricoApertura> lista = Service.Venta.GetCajaHistoricoApertura(fechaInicial, fechaFinal);

            if (lista.Count > 0)
            {
                this.datos++;
                XmlNode nodeAperturas = AñadeElemento("AperturasCaja", string.Empty, nodoAbuelo);

                foreach (CajaHistoricoApertura ape in lista)
                {
                    XmlNode nodeApertura = AñadeElemento("Apertura", string.Empty, nodeAperturas);
                    // Date and time are joined from the current culture's short formats, for
                    // example "05/03/2024 9:30" under a Spanish culture.
                    AñadeAtributo("Fecha", ape.FechaMov.ToShortDateString() + " " + ape.FechaMov.ToShortTimeString(), nodeApertura);
                    AñadeAtributo("Empleado", ape.Empleado, nodeApertura);
                    AñadeAtributo("Descripcion", ape.Descripcion, nodeApertura);
                }
            }
        }
        /// <summary>
        /// Static builder for the Estadisticas block. It takes overall totals from GetCajaInfo with
        /// no caja key and sums the opening float of every historical row of the caja with ID 1 in
        /// the range. It also counts tickets separately through GetTickets. Each figure becomes a
        /// child element whose text is already formatted as currency, count or plain number.
        /// </summary>
        private static void CreaEstadisticas(XmlNode nodoAbuelo, DateTime fechaInicial, DateTime fechaFinal)
        {
            VentaService cajaService = new VentaService();

            CajaInfo devolucionInfo = cajaService.GetCajaInfo(null, fechaInicial, fechaFinal);

            decimal importeFondoCaja;
            importeFondoCaja = 0;

            string numTicket = "";

            // The opening-float query is keyed to CajaID 1 only; rows of any other caja are not
            // included in FondoInicio or TotalCaja.
            CajaRowKey keyCaja = new CajaRowKey();
            keyCaja.CajaID = 1;

            foreach (CajaHistoricoRow item in cajaService.GetCajaHistoricoListByFecha(keyCaja, fechaInicial, fechaFinal))
            {
                importeFondoCaja = importeFondoCaja + item.FondoCajaInicio;
            }

            // This count is taken from the ticket history list, independently of
            // devolucionInfo.NumTicket, and is written as NumeroDeTicket alongside NumTickets.
            numTicket =  Service.VentaHistory.GetTickets(null, null, fechaInicial, fechaFinal).Count.ToString();

            XmlNode nodeEstadisticas = AñadeElemento("Estadisticas", string.Empty, nodoAbuelo);

            // The total adds the summed opening floats to the service's cash total. For example,
            // floats of 100 and 150 over two days plus a TotalCaja of 820 give 1070, formatted
            // with the current culture's currency symbol.
            AñadeElemento("TotalCaja", (importeFondoCaja + devolucionInfo.TotalCaja).ToString("c"), nodeEstadisticas);

            AñadeElemento("FondoInicio", importeFondoCaja.ToString("c"), nodeEstadisticas);
            AñadeElemento("EfectivoVenta", devolucionInfo.TotalEfectivo.ToString("c"), nodeEstadisticas);
            AñadeElemento("EntregaCuenta", devolucionInfo.TotalEntregaCuentaEfectivo.ToString("c"), nodeEstadisticas);
            AñadeElemento("MovimientoCaja", devolucionInfo.TotalIngresoRetiradaEfectivo.ToString("c"), nodeEstadisticas);
            // Efectivo repeats the same TotalEfectivo value already written as EfectivoVenta.
            AñadeElemento("Efectivo", devolucionInfo.TotalEfectivo.ToString("c"), nodeEstadisticas);
            // The second-currency line is written only when a second currency is configured.
            // Otherwise the Estadisticas block has no EfectivoSegundaMoneda element.
            if (!string.IsNullOrEmpty(Parameters.Default.SegundaMoneda))
            {
                // CurrentInfo can be read-only, so it is cloned into a writable copy before
                // changing the currency symbol; the culture's own format stays untouched.
                NumberFormatInfo numberInfo = (NumberFormatInfo)NumberFormatInfo.CurrentInfo.Clone();
                // The symbol is the text starting two characters after the first "-": for "USD -
                // $", IndexOf gives 4, 4 + 2 = 6, and the symbol is "$". Without a "-", IndexOf
                // returns -1 and the substring starts at index 1.
                numberInfo.CurrencySymbol = Parameters.Default.SegundaMoneda.Substring(Parameters.Default.SegundaMoneda.IndexOf("-") + 2);

                AñadeElemento("EfectivoSegundaMoneda",
                                   string.Format(numberInfo, "{0:C}", devolucionInfo.TotalEfectivoSegundaMoneda),
                                   nodeEstadisticas);
            }
            AñadeElemento("Invitaciones", devolucionInfo.TotalInvitaciones.ToString("c"), nodeEstadisticas);
            AñadeElemento("Credito", devolucionInfo.TotalSaldos.ToString("c"), nodeEstadisticas);
            AñadeElemento("Tarjeta", devolucionInfo.TotalTarjeta.ToString("c"), nodeEstadisticas);
            AñadeElemento("Puntos", devolucionInfo.TotalPuntos.ToString("c"), nodeEstadisticas);
            AñadeElemento("Otros", devolucionInfo.TotalOtros.ToString("c"), nodeEstadisticas);
            AñadeElemento("TotalVentas", devolucionInfo.TotalVentas.ToString("c"), nodeEstadisticas);
            AñadeElemento("NumTickets", devolucionInfo.NumTicket.ToString(), nodeEstadisticas);
            AñadeElemento("TicketMedio", devolucionInfo.TicketMedio.ToString("c"), nodeEstadisticas);
            AñadeElemento("NumTicketsCanc", devolucionInfo.NumTicketCancelados.ToString(), nodeEstadisticas);
            AñadeElemento("VentasProd", devolucionInfo.TotalProductos.ToString("c"), nodeEstadisticas);
            AñadeElemento("VentasProdPeluqueria", devolucionInfo.TotalProductosPeluqueria.ToString("c"), nodeEstadisticas);
            AñadeElemento("VentasProdEstetica", devolucionInfo.TotalProductosEstetica.ToString("c"), nodeEstadisticas);
            AñadeElemento("VentasServ", devolucionInfo.TotalServicios.ToString("c"), nodeEstadisticas);
            AñadeElemento("VentasServPeluqueria", devolucionInfo.TotalServiciosPeluqueria.ToString("c"), nodeEstadisticas);
            AñadeElemento("VentasServEstetica", devolucionInfo.TotalServiciosEstetica.ToString("c"), nodeEstadisticas);
            AñadeElemento("VentasBonos", devolucionInfo.TotalBonos.ToString("c"), nodeEstadisticas);
            AñadeElemento("VentasBonosPeluqueria", devolucionInfo.TotalBonosPeluqueria.ToString("c"), nodeEstadisticas);
            AñadeElemento("VentasBonosEstetica", devolucionInfo.TotalBonosEstetica.ToString("c"), nodeEstadisticas);
            AñadeElemento("VentasPeluqueria", devolucionInfo.TotalPeluqueria.ToString("c"), nodeEstadisticas);
            AñadeElemento("VentasEstetica", devolucionInfo.TotalEstetica.ToString("c"), nodeEstadisticas);
            AñadeElemento("NumeroDeTicket", numTicket.ToString(), nodeEstadisticas);
        }

        /// <summary>
        /// Static builder that writes an EmpleadoStats list and a Grafica block for the current
        /// caja's employees. Each employee gets a stats row and a pie Segmento with the same
        /// colour. The segment's points trace the slice along the border of a rectangle running
        /// from x 10 to 260 and y 10 to 110. Tracing starts at the top-centre point (135, 10), and
        /// each employee's slice continues from where the previous one ended.
        /// </summary>
        private static void CreaVentasPorEmpleados(XmlNode nodoAbuelo, DateTime fechaInicial, DateTime fechaFinal)
        {
            List<CajaEmpleadoStat> lista = Service.VentaHistory.GetCajaEmpleadoStat(CajaManager.Current.Key, fechaInicial, fechaFinal);

            // Fifteen colours; row and segment for the same employee share the colour picked by z.
            List<Color> pieColors = new List<Color>() { System.Drawing.Color.Red, 
                                        System.Drawing.Color.Blue,
                                        System.Drawing.Color.Gold,
                                        System.Drawing.Color.Green,
                                        System.Drawing.Color.Lavender,
                                        System.Drawing.Color.Brown,
                                        System.Drawing.Color.Beige,
                                        System.Drawing.Color.Coral,
                                        System.Drawing.Color.Khaki,
                                        System.Drawing.Color.Navy,
                                        System.Drawing.Color.Orange,
                                        System.Drawing.Color.PeachPuff,
                                        System.Drawing.Color.Purple,
                                        System.Drawing.Color.Teal,
                                        System.Drawing.Color.Violet
                                        };


            if (lista.Count > 0)
            {
                // datosInforme
                XmlNode nodeDatos = AñadeElemento("EmpleadoStats", string.Empty, nodoAbuelo);

                XmlNode nodeDatosGraph = AñadeElemento("Grafica", string.Empty, nodoAbuelo);

                // Start point (135, 10) is the middle of the top edge, and paso is the step of
                // 12.5 passed by reference to the drawing helpers, which can change it together
                // with x and y.
                double x = (135);
                double y = (10);
                double paso = (12.5);

                int z = 0;

                foreach (CajaEmpleadoStat item in lista)
                {

                    // Wraps the colour index so the sixteenth employee reuses Red, the seventeenth
                    // Blue, and so on.
                    if (z == pieColors.Count)
                        z = 0;

                    XmlNode nodeEmpleado = AñadeElemento("EmpleadoStat", string.Empty, nodeDatos);

                    EmpleadoRowKey key = new EmpleadoRowKey();
                    key.EmpleadoID = item.EmpleadoID;

                    // One employee lookup per stats row supplies the displayed first name and
                    // surname.
                    var empleado = Service.Centro.GetEmpleado(key);

                    AñadeAtributo("Empleado", string.Format("{0} {1}  ", empleado.Nombre, empleado.Apellidos), nodeEmpleado);

                    AñadeAtributo("Ventas", item.TotalVenta.ToString("c"), nodeEmpleado);
                    // PorcVentas and TotalComisiones are nullable and read through .Value, so both
                    // must have a value for every row or InvalidOperationException is thrown. The
                    // "p" format multiplies by 100, so 0.25 prints as 25 %.
                    AñadeAtributo("PorcVentas", item.PorcVentas.Value.ToString("p"), nodeEmpleado);

                    AñadeAtributo("Color", pieColors[z].Name, nodeEmpleado);
                    AñadeAtributo("Comisiones", item.TotalComisiones.Value.ToString("c"), nodeEmpleado);

                    XmlNode nodeDatosGraphChild = AñadeElemento("Segmento", string.Empty, nodeDatosGraph);
                    AñadeAtributo("Color", pieColors[z].Name, nodeDatosGraphChild);

                    XmlNode nodePuntos = AñadeElemento("Puntos", string.Empty, nodeDatosGraphChild);
                    // The first point is the position where the previous slice ended. Commas are
                    // replaced by dots so that a culture writing 12,5 still emits "12.5", keeping
                    // the point list unambiguous with its ", " separator.
                    AñadeElemento("Punto", string.Format("{0}, {1}", x.ToString().Replace(',', '.'), y.ToString().Replace(',', '.')), nodePuntos);

                    // The helper is picked by the edge the current point lies on. On the top edge,
                    // from the centre rightwards, Primer is used, and left of the centre Quinto.
                    // The right edge uses Segundo, the bottom edge Tercer and the left edge
                    // Cuarto. Corners resolve by branch order: (260,10) goes to Segundo, (260,110)
                    // to Tercer, (10,110) to Cuarto and (10,10) to Quinto.
                    if ((y == 10) && (x < 260))
                    {
                        if (x >= 135)
                        {
                            // The share is passed as a percentage: a PorcVentas of 0.25 is sent as
                            // 25.
                            PintaPrimerCuadrante(ref x, ref y, ref paso, item.PorcVentas.Value * 100, ref nodePuntos);
                        }
                        else
                        {
                            PintaQuintoCuadrante(ref x, ref y, ref paso, item.PorcVentas.Value * 100, ref nodePuntos);
                        }
                    }
                    else if ((x == 260) && (y < 110))
                    { 
                        PintaSegundoCuadrante(ref x, ref y, ref paso, item.PorcVentas.Value * 100, ref nodePuntos);
                    }
                    else if ((y == 110) && (x > 10)) 
                    {
                        PintaTercerCuadrante(ref x, ref y, ref paso, item.PorcVentas.Value * 100, ref nodePuntos);
                    }
                    else if ((x == 10)  && (y > 10))
                    {
                        PintaCuartoCuadrante(ref x, ref y, ref paso, item.PorcVentas.Value * 100, ref nodePuntos);
                    }
                    
                    z++;
                
                }
            }
        }
        
        /// <summary>
        /// Groups the non-cancelled tickets of the range by hour of day in a DataTable and writes
        /// one Ticket per hour with its sale count and total. Rows are sorted by hour. Tickets with
        /// the same hour on different days share a bucket.
        /// </summary>
        private void CreaTickets(XmlNode nodoAbuelo, DateTime fechaInicial, DateTime fechaFinal)
        {
            List<TicketRow> listaTickets = Service.VentaHistory.GetTickets(null, null, fechaInicial, fechaFinal);

            if (listaTickets.Count > 0)
            {
                // Columns added by name only are string-typed, so counts and totals are stored as
                // text and parsed back with Convert before each update.
                DataTable tablaTickets = new DataTable();
                tablaTickets.Columns.Add("Hora");
                tablaTickets.Columns.Add("HoraNum");
                tablaTickets.Columns.Add("NumVentas");
                tablaTickets.Columns.Add("TotalVentas");

                foreach (TicketRow item in listaTickets)
                {
                    if (!item.Cancelado)
                    {
                        // Date and minutes are replaced by today at minute zero, so only the hour
                        // distinguishes buckets: 09:15 on one day and 09:50 on another both land
                        // in the 09 bucket.
                        DateTime fecha = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, item.FechaHora.Hour, 0, 0);
                        string hora = fecha.ToShortTimeString();

                        // The filter finds the existing bucket for this hour label; at most one
                        // row matches because each label is inserted only once.
                        tablaTickets.DefaultView.RowFilter = string.Format("Hora = '{0}'", hora);

                        if (tablaTickets.DefaultView.Count == 0)
                        {
                            DataRow filaTicket = tablaTickets.NewRow();
                            filaTicket["Hora"] = hora;
                            // HoraNum holds the hour as two-digit 24-hour text, so the string sort
                            // used later keeps numeric order ("09" before "10").
                            filaTicket["HoraNum"] = fecha.ToString("HH");
                            filaTicket["NumVentas"] = 1;
                            filaTicket["TotalVentas"] = item.Total;
                            tablaTickets.Rows.Add(filaTicket);
                        }
                        else
                        {
                            // With the filter active, DefaultView[0] is the bucket for this hour,
                            // so its count is raised by one and the ticket total added.
                            tablaTickets.DefaultView[0].Row["NumVentas"] = Convert.ToInt32(tablaTickets.DefaultView[0].Row["NumVentas"]) + 1;
                            tablaTickets.DefaultView[0].Row["TotalVentas"] = Convert.ToDecimal(tablaTickets.DefaultView[0].Row["TotalVentas"]) + item.Total;
                        }
                    }
                }

                // The filter must be cleared before sorting and reading, or only the last filtered
                // hour would be written.
                tablaTickets.DefaultView.RowFilter = string.Empty;
                tablaTickets.DefaultView.Sort = "HoraNum";

                // When every ticket is cancelled the table stays empty, so no Tickets element is
                // written and datos is not raised.
                if (tablaTickets.DefaultView.Count > 0)
                {
                    this.datos++;
                    XmlNode nodeTickets = AñadeElemento("Tickets", string.Empty, nodoAbuelo);

                    foreach (DataRowView filaTicket in tablaTickets.DefaultView)
                    {
                        XmlNode nodeTicket = AñadeElemento("Ticket", string.Empty, nodeTickets);
                        AñadeAtributo("Hora", filaTicket["Hora"].ToString(), nodeTicket);
                        AñadeAtributo("NumVentas", filaTicket["NumVentas"].ToString(), nodeTicket);
                        // The stored total text is converted back to decimal with the current
                        // culture before currency formatting.
                        AñadeAtributo("Total", Convert.ToDecimal(filaTicket["TotalVentas"]).ToString("c"), nodeTicket);
                    }
                }
            }
        }

        /// <summary>
        /// Writes a Movimientos list of the cash movements of every caja and employee in the range,
        /// raising datos once when there is at least one movement.
        /// </summary>
        private void CreaMovimientos(XmlNode nodoAbuelo, DateTime fechaInicial, DateTime fechaFinal)
        {
            VentaService cajaService = new VentaService();
            List<CajaMovimientoEmpleado> mov = cajaService.GetCajaMovimientos(null, null, fechaInicial, fechaFinal);

            if (mov.Count > 0)
            {
                this.datos++;
                XmlNode nodeMovimientos = AñadeElemento("Movimientos", string.Empty, nodoAbuelo);

                foreach (CajaMovimientoEmpleado movimiento in mov)
                {
                    XmlNode nodeMovimiento = AñadeElemento("Movimiento", string.Empty, nodeMovimientos);
                    AñadeAtributo("Fecha", movimiento.Fecha.ToString(), nodeMovimiento);
                    AñadeAtributo("Empleado", movimiento.EmpleadoApodo, nodeMovimiento);
                    // Movements without a conversion factor use the local currency format.
                    // Otherwise the same amount is printed with the second currency's symbol, and
                    // the factor itself is not applied to the figure.
                    if (!movimiento.FactorConversion.HasValue)
                    {
                        AñadeAtributo("Importe", movimiento.Importe.ToString("c"), nodeMovimiento);
                    }
                    else
                    {
                        NumberFormatInfo numberInfo = (NumberFormatInfo)NumberFormatInfo.CurrentInfo.Clone();
                        // Same symbol extraction as in CreaEstadisticas, but with no emptiness
                        // check here. Parameters.Default.SegundaMoneda must be set whenever a
                        // movement carries a conversion factor.
                        numberInfo.CurrencySymbol = Parameters.Default.SegundaMoneda.Substring(Parameters.Default.SegundaMoneda.IndexOf("-") + 2);

                        AñadeAtributo("Importe", string.Format(numberInfo, "{0:C}", movimiento.Importe), nodeMovimiento);
                    }
                    AñadeAtributo("Concepto", movimiento.Concepto, nodeMovimiento);
                }
            }
        }

        /// <summary>
        /// The production report writes the date parameters, per-employee production and billing
        /// grouped by tax rate, in that order.
        /// </summary>
        private void LoadReportResumenProduccionXml(DateTime fechaInicial, DateTime fechaFinal, ReportRunData data)
        {
            data.Data.CreateXmlDeclaration("1.0", "utf-8", null);
            data.Data.CreateNode(XmlNodeType.Document, "Informe", string.Empty);

            XmlNode nodeDocumento = data.Data.CreateNode(XmlNodeType.Element, "Documento", string.Empty);
            data.Data.AppendChild(nodeDocumento);

            // cabecera
            XmlNode nodeCabecera = data.Data.CreateElement("Cabecera");
            this.CreaCabeceraEmpresa(nodeCabecera, TextResources.Produccion, Security.Current.Nombre);
            nodeDocumento.AppendChild(nodeCabecera);

            // datosInforme
            XmlNode nodeDatos = data.Data.CreateElement("Datos");
            this.CreaParametros(nodeDatos, fechaInicial, fechaFinal);
            this.CreaDatosProduccion(nodeDatos, fechaInicial, fechaFinal);
            this.CreaDatosFacturacion(nodeDatos, fechaInicial, fechaFinal);
            nodeDocumento.AppendChild(nodeDatos);
        }

        /// <summary>
        /// Writes one Empleado element per production row. Counts use plain ToString, amounts use
        /// currency format, and the men's and women's service shares use percent format, which
        /// multiplies by 100 (0.4 becomes 40 %). datos rises once when any row exists.
        /// </summary>
        private void CreaDatosProduccion(XmlNode nodoAbuelo, DateTime fechaInicial, DateTime fechaFinal)
        {
            List<ProduccionHistory> result = Service.VentaHistory.GetDatosProduccion(fechaInicial, fechaFinal);

            if (result.Count > 0)
            {
                this.datos++;
                XmlNode nodeDatosProduccion = AñadeElemento("datosProduccion", string.Empty, nodoAbuelo);

                foreach (ProduccionHistory item in result)
                {
                    XmlNode nodeEmpleado = AñadeElemento("Empleado", string.Empty, nodeDatosProduccion);
                    AñadeAtributo("Empleado", item.Empleado, nodeEmpleado);
                    AñadeAtributo("ParticipacionTicket", item.ParticipacionTicket.ToString(), nodeEmpleado);
                    AñadeAtributo("ParticipacionTicketProducto", item.ParticipacionTicketProducto.ToString(), nodeEmpleado);
                    AñadeAtributo("NumProductosVendidos", item.NumProductosVendidos.ToString(), nodeEmpleado);
                    AñadeAtributo("NumServiciosVendidos", item.NumServiciosVendidos.ToString(), nodeEmpleado);
                    AñadeAtributo("NumBonosVendidos", item.NumBonosVendidos.ToString(), nodeEmpleado);
                    AñadeAtributo("SumVentaProductos", item.SumVentaProductos.ToString("c"), nodeEmpleado);
                    AñadeAtributo("SumVentaServicios", item.SumVentaServicios.ToString("c"), nodeEmpleado);
                    AñadeAtributo("SumVentaBonos", item.SumVentaBonos.ToString("c"), nodeEmpleado);
                    AñadeAtributo("SumVentaPeluqueria", item.SumVentaPeluqueria.ToString("c"), nodeEmpleado);
                    AñadeAtributo("SumVentaEstetica", item.SumVentaEstetica.ToString("c"), nodeEmpleado);
                    AñadeAtributo("SumVentaTotal", item.SumVentaTotal.ToString("c"), nodeEmpleado);
                    AñadeAtributo("PorcServicioHombre", item.PorcServicioHombre.ToString("p"), nodeEmpleado);
                    AñadeAtributo("PorcServicioMujer", item.PorcServicioMujer.ToString("p"), nodeEmpleado);
                }
            }
        }

        /// <summary>
        /// Writes three sibling elements per tax-rate row: the overall figures, the hairdressing
        /// part (Pelu) and the aesthetics part (Estet). It accumulates running totals in the loop.
        /// After the loop the totals are written as attributes on datosFacturacion itself, so they
        /// are only final once every row has been read.
        /// </summary>
        private void CreaDatosFacturacion(XmlNode nodoAbuelo, DateTime fechaInicial, DateTime fechaFinal)
        {
            List<FacturacionProduccion> result = Service.VentaHistory.GetDatosFacturacion(fechaInicial, fechaFinal);

            if (result.Count > 0)
            {
                this.datos++;
                // Totals are accumulated as double, adding each row's amounts in service order.
                double imponibleTotal = 0;
                double ivaTotal = 0;
                double descuentosTotal = 0;
                double fPelTotal = 0;
                double fPelTotalCuota = 0;
                double totalPelu = 0;
                double fEstTotal = 0;
                double fEstTotalCuota = 0;
                double totalEst = 0;
                double totalHombreConIVA = 0;
                double totalHombreSinIVA = 0;
                double totalMujerConIVA = 0;
                double totalMujerSinIVA = 0;

                XmlNode nodeDatosFacturacion = AñadeElemento("datosFacturacion", string.Empty, nodoAbuelo);

                foreach (FacturacionProduccion item in result)
                {
                    imponibleTotal = imponibleTotal + item.FacturacionSinIVA;
                    ivaTotal = ivaTotal + item.IVA;
                    descuentosTotal = descuentosTotal + item.Descuentos;

                    fPelTotal = fPelTotal + item.FacturacionPeluqueria;
                    fPelTotalCuota = fPelTotalCuota + item.FacturacionPeluqueriaCuota;
                    // Each section total adds base and tax quota per row, so it always equals the
                    // sum of the two separate totals above it.
                    totalPelu = totalPelu + item.FacturacionPeluqueria + item.FacturacionPeluqueriaCuota;

                    fEstTotal = fEstTotal + item.FacturacionEstetica;
                    fEstTotalCuota = fEstTotalCuota + item.FacturacionEsteticaCuota;
                    totalEst = totalEst + item.FacturacionEstetica + item.FacturacionEsteticaCuota;

                    totalHombreConIVA = totalHombreConIVA + item.FacturacionHombreConIVA;
                    totalHombreSinIVA = totalHombreSinIVA + item.FacturacionHombreSinIVA;
                    totalMujerConIVA = totalMujerConIVA + item.FacturacionMujerConIVA;
                    totalMujerSinIVA = totalMujerSinIVA + item.FacturacionMujerSinIVA;


                    XmlNode nodeTipoImpuesto = AñadeElemento("TipoImpuesto", string.Empty, nodeDatosFacturacion);
                    // Rows without a tax name get a label built from the rate, for example a rate
                    // of 21 gives "(Imp.) 21%"; the same label is repeated for the Pelu and Estet
                    // elements.
                    var nombreImpuesto = string.IsNullOrEmpty(item.NombreImpuesto) ? "(Imp.) " + item.PorcImpuesto.ToString() + "%" : item.NombreImpuesto;
                    AñadeAtributo("porcImpuesto", nombreImpuesto, nodeTipoImpuesto);
                    AñadeAtributo("FacturacionSinIVA", item.FacturacionSinIVA.ToString("c"), nodeTipoImpuesto);
                    AñadeAtributo("FacturacionConIVA", item.FacturacionConIVA.ToString("c"), nodeTipoImpuesto);
                    AñadeAtributo("IVA", item.IVA.ToString("c"), nodeTipoImpuesto);

                    XmlNode nodeTipoImpuestoPelu = AñadeElemento("TipoImpuesto_Pelu", string.Empty, nodeDatosFacturacion);
                    var nombreImpuestoPelu = string.IsNullOrEmpty(item.NombreImpuesto) ? "(Imp.) " + item.PorcImpuesto.ToString() + "%" : item.NombreImpuesto;
                    AñadeAtributo("porcImpuesto", nombreImpuestoPelu, nodeTipoImpuestoPelu);
                    AñadeAtributo("FacturacionSinIVA", item.FacturacionPeluqueria.ToString("c"), nodeTipoImpuestoPelu);
                    // The amount with tax is derived as base plus quota instead of being read from
                    // the row.
                    AñadeAtributo("FacturacionConIVA", (item.FacturacionPeluqueria + item.FacturacionPeluqueriaCuota).ToString("c"), nodeTipoImpuestoPelu);
                    AñadeAtributo("IVA", item.FacturacionPeluqueriaCuota.ToString("c"), nodeTipoImpuestoPelu);

                    XmlNode nodeTipoImpuestoEst = AñadeElemento("TipoImpuesto_Estet", string.Empty, nodeDatosFacturacion);
                    var nombreImpuestoEst = string.IsNullOrEmpty(item.NombreImpuesto) ? "(Imp.) " + item.PorcImpuesto.ToString() + "%" : item.NombreImpuesto;
                    AñadeAtributo("porcImpuesto", nombreImpuestoEst, nodeTipoImpuestoEst);
                    AñadeAtributo("FacturacionSinIVA", item.FacturacionEstetica.ToString("c"), nodeTipoImpuestoEst);
                    AñadeAtributo("FacturacionConIVA", (item.FacturacionEstetica + item.FacturacionEsteticaCuota).ToString("c"), nodeTipoImpuestoEst);
                    AñadeAtributo("IVA", item.FacturacionEsteticaCuota.ToString("c"), nodeTipoImpuestoEst);
                }
                AñadeAtributo("TotalSinIVA", imponibleTotal.ToString("c"), nodeDatosFacturacion);
                AñadeAtributo("TotalIVA", ivaTotal.ToString("c"), nodeDatosFacturacion);
                // The grand total with tax is the summed base plus summed tax, not a sum of each
                // row's FacturacionConIVA.
                AñadeAtributo("TotalConIVA", (imponibleTotal + ivaTotal).ToString("c"), nodeDatosFacturacion);
                AñadeAtributo("TotalDescuentos", descuentosTotal.ToString("c"), nodeDatosFacturacion);
                AñadeAtributo("FacturacionPeluqueria", fPelTotal.ToString("c"), nodeDatosFacturacion);
                AñadeAtributo("FacturacionPeluqueriaCuota", fPelTotalCuota.ToString("c"), nodeDatosFacturacion);
                AñadeAtributo("FacturacionPeluqueriaTotal", totalPelu.ToString("c"), nodeDatosFacturacion);
                // These attribute names contain an accented "é", so any template reading them must
                // use the exact same spelling.
                AñadeAtributo("FacturacionEstética", fEstTotal.ToString("c"), nodeDatosFacturacion);
                AñadeAtributo("FacturacionEstéticaCuota", fEstTotalCuota.ToString("c"), nodeDatosFacturacion);
                AñadeAtributo("FacturacionEstéticaTotal", totalEst.ToString("c"), nodeDatosFacturacion);

                AñadeAtributo("TotalHombreConIVA", totalHombreConIVA.ToString("c"), nodeDatosFacturacion);
                AñadeAtributo("TotalHombreSinIVA", totalHombreSinIVA.ToString("c"), nodeDatosFacturacion);
                // Men's and women's tax amounts are derived as with-tax minus without-tax: 121
                // minus 100 gives 21.
                AñadeAtributo("TotalHombreIVA", (totalHombreConIVA - totalHombreSinIVA).ToString("c"), nodeDatosFacturacion);
                AñadeAtributo("TotalMujerConIVA", totalMujerConIVA.ToString("c"), nodeDatosFacturacion);
                AñadeAtributo("TotalMujerSinIVA", totalMujerSinIVA.ToString("c"), nodeDatosFacturacion);
                AñadeAtributo("TotalMujerIVA", (totalMujerConIVA - totalMujerSinIVA).ToString("c"), nodeDatosFacturacion);
            }
        }

        /// <summary>
        /// The sales report writes the date parameters and then the product, service and bono sales
        /// builders, in that order, under the VentasProductosServicios title.
        /// </summary>
        private void LoadReportVentasXML(DateTime fechaInicial, DateTime fechaFinal, ReportRunData data)
        {
            data.Data.CreateXmlDeclaration("1.0", "utf-8", null);
            data.Data.CreateNode(XmlNodeType.Document, "Informe", string.Empty);

            XmlNode nodeDocumento = data.Data.CreateNode(XmlNodeType.Element, "Documento", string.Empty);
            data.Data.AppendChild(nodeDocumento);

            // cabecera
            XmlNode nodeCabecera = data.Data.CreateElement("Cabecera");
            this.CreaCabeceraEmpresa(nodeCabecera, TextResources.VentasProductosServicios, Security.Current.Nombre);
            nodeDocumento.AppendChild(nodeCabecera);

            // datosInforme
            XmlNode nodeDatos = data.Data.CreateElement("Datos");
            this.CreaParametros(nodeDatos, fechaInicial, fechaFinal);
            this.CreaVentasPorProductos(nodeDatos, fechaInicial, fechaFinal);
            this.CreaVentasPorServicios(nodeDatos, fechaInicial, fechaFinal);
            this.CreaVentasPorBonos(nodeDatos, fechaInicial, fechaFinal);
            nodeDocumento.AppendChild(nodeDatos);
        }
    }
}
