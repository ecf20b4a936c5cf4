/*
 * Builds the XML data for several sales reports: appointment forecast, client rankings by
 * attendance, by sales and by new clients, card movements, and ticket history listed per ticket
 * and grouped by day. Each LoadReport method appends a Documento element to the XmlDocument in
 * data.Data, adds a Cabecera header carrying the report title and Security.Current.Nombre, then
 * fills a Datos element through CreaParametros and one or two section helpers before attaching it.
 * Every section helper queries Service and, only when the query returns rows, appends elements and
 * attributes through AñadeElemento and AñadeAtributo. Some helpers stage the rows in a DataTable
 * before writing them. The instance helpers also increment the datos field that this partial class
 * shares.
 */
using ixsaNex.Pridabex.Biz;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Biz;
using Pridabex.Windows.Source;
using System;
using System.Data;
using System.Globalization;
using System.Printing;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using System.Xml;
using Telerik.Windows.Controls;
using Cliente = ixsaNex.Pridabex.Data.Entities.Cliente;

namespace Pridabex.Windows.Controller
{
    internal partial class InformeController : BaseController
    {
        /// <summary>
        /// Builds the forecast report. The forecast listing and its totals each run the same
        /// appointment forecast query on their own.
        /// </summary>
        private void LoadReportPrevisionVentasXml(DateTime fechaInicial, DateTime fechaFinal,
            ReportRunData data)
        {
            XmlDeclaration xmldecl;
            xmldecl = data.Data.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlNode root = data.Data.CreateNode(XmlNodeType.Document, "Informe", string.Empty);
            XmlNode trama = data.Data.CreateNode(XmlNodeType.Element, "Documento", string.Empty);
            // Documento becomes the document element. XmlDocument accepts only one element child,
            // so data.Data must have no root element when this method runs, or AppendChild throws.
            data.Data.AppendChild(trama);

            XmlElement cabeceraEmpresa = data.Data.CreateElement("Cabecera");
            CreaCabeceraEmpresa(cabeceraEmpresa, "PREVISIÓN DE VENTAS", Security.Current.Nombre);
            trama.AppendChild(cabeceraEmpresa);

            XmlElement nodeparameters = data.Data.CreateElement("Datos");
            CreaParametros(nodeparameters, fechaInicial, fechaFinal);
            CreaListadoFuturasVentas(nodeparameters, fechaInicial, fechaFinal);
            CreaDatosFacturacionCitas(nodeparameters, fechaInicial, fechaFinal);
            // Datos is attached only after both sections have written into it. Cabecera was
            // appended first, so Cabecera comes before Datos in the output.
            trama.AppendChild(nodeparameters);
        }

        /// <summary>
        /// Writes one Cita per forecast entry under a Citas element. Each entry becomes a DataTable
        /// row first. The rows are then read back through the table's DefaultView to produce the
        /// attributes. An empty forecast adds nothing.
        /// </summary>
        private static void CreaListadoFuturasVentas(XmlNode nodoAbuelo, DateTime fechaInicial, DateTime fechaFinal)
        {
            var prevision = Service.VentaHistory.GetPrevisionVentasByAppointments(fechaInicial, fechaFinal);
            if (prevision.Count > 0)
            {
                var dt = new DataTable();
                // A column added by name alone is string-typed, so every value stored below is
                // held as text and parsed back when it is formatted.
                dt.Columns.Add("FechaHora");
                dt.Columns.Add("NumServicios");
                dt.Columns.Add("Total");
                dt.Columns.Add("Empleado");

                foreach (var row in prevision)
                {
                    var fecha = row.FechaInicio;
                    // The key is the culture's short date, a space and the time in 24-hour form,
                    // so an appointment at 2:30 pm ends in "14:30".
                    var fechaHora = string.Format("{0} {1}", fecha.ToShortDateString(),
                        fecha.ToString("HH:mm"));
                    dt.DefaultView.RowFilter = string.Format("FechaHora = '{0}'", fechaHora);

                    var dtrow = dt.NewRow();
                    dtrow["FechaHora"] = fechaHora;
                    dtrow["NumServicios"] = row.NumServicios;
                    dtrow["Total"] = (object)row.PvpTotal ?? DBNull.Value;
                    // string.Format prints a null name part as empty, so a missing surname leaves
                    // only a trailing space.
                    dtrow["Empleado"] = string.Format("{0} {1}", row.EmpleadoNombre, row.EmpleadoApellidos);
                    dt.Rows.Add(dtrow);
                }

                // The view is read below, so its filter is cleared first. With no filter and no
                // sort, it yields every added row in insertion order.
                dt.DefaultView.RowFilter = string.Empty;
                if (dt.DefaultView.Count > 0)
                {
                    var datosNode = AñadeElemento("Citas", string.Empty, nodoAbuelo);
                    foreach (DataRowView lin in dt.DefaultView)
                    {
                        var itemNode = AñadeElemento("Cita", string.Empty, datosNode);
                        AñadeAtributo("FechaHora", lin["FechaHora"].ToString(), itemNode);
                        AñadeAtributo("NumServicios", lin["NumServicios"].ToString(), itemNode);
                        // Convert.ToDecimal parses the stored text back into a number, and "c"
                        // formats it as currency in the current culture.
                        AñadeAtributo("Total", lin["Total"] == DBNull.Value ? string.Empty
                            : Convert.ToDecimal(lin["Total"]).ToString("c"), itemNode);
                        AñadeAtributo("Empleado", lin["Empleado"].ToString(), itemNode);
                    }
                }
            }
        }

        /// <summary>
        /// Adds a single Total element under Totales. NumCitas counts the forecast entries that
        /// pass the null check, and Total is the sum of their PvpTotal values. When the query
        /// returns rows but none pass, the element still appears with a count of 0 and a zero
        /// amount.
        /// </summary>
        private static void CreaDatosFacturacionCitas(XmlNode nodoAbuelo, DateTime fechaInicial, DateTime fechaFinal)
        {
            var prevision = Service.VentaHistory.GetPrevisionVentasByAppointments(fechaInicial, fechaFinal);
            if (prevision.Count > 0)
            {
                decimal total = 0, totalParzial;
                var numeroCitas = 0;

                var totalsNode = AñadeElemento("Totales", string.Empty, nodoAbuelo);
                foreach (var row in prevision)
                {
                    // An entry counts only if PvpTotal and all five PvpTotalWithImp values are
                    // non-null. Any other entry is left out of both the count and the sum.
                    if (
                        row.PvpTotal != null &&
                        row.PvpTotalWithImp1 != null &&
                        row.PvpTotalWithImp2 != null &&
                        row.PvpTotalWithImp3 != null &&
                        row.PvpTotalWithImp4 != null &&
                        row.PvpTotalWithImp5 != null
                        )
                    {
                        totalParzial = (decimal) row.PvpTotal;
                        // Each total is rounded to two decimals before it is added. Math.Round
                        // defaults to round-half-to-even, so 2.345 becomes 2.34 and 2.355 becomes
                        // 2.36.
                        totalParzial = Math.Round(totalParzial, 2);
                        total += totalParzial;
                        numeroCitas++;
                    }
                }

                var node = AñadeElemento("Total", string.Empty, totalsNode);
                AñadeAtributo("NumCitas", numeroCitas.ToString(), node);
                AñadeAtributo("Total", total.ToString("c"), node);
            }
        }

        /// <summary>
        /// Same document skeleton as the forecast report, with one ranking section.
        /// </summary>
        private void LoadReportRankingClientesAsistencias(DateTime fechaInicial, DateTime fechaFinal,
            ReportRunData data)
        {
            XmlDeclaration xmldecl;
            xmldecl = data.Data.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlNode root = data.Data.CreateNode(XmlNodeType.Document, "Informe", string.Empty);
            XmlNode trama = data.Data.CreateNode(XmlNodeType.Element, "Documento", string.Empty);
            data.Data.AppendChild(trama);

            XmlElement cabeceraEmpresa = data.Data.CreateElement("Cabecera");
            CreaCabeceraEmpresa(cabeceraEmpresa, "RANKING CLIENTES POR ASISTENCIAS", Security.Current.Nombre);
            trama.AppendChild(cabeceraEmpresa);

            XmlElement nodeparameters = data.Data.CreateElement("Datos");
            CreaParametros(nodeparameters, fechaInicial, fechaFinal);
            CreaRankingClientesAsistencias(nodeparameters, fechaInicial, fechaFinal);
            trama.AppendChild(nodeparameters);
        }

        /// <summary>
        /// Writes one Asistencia per grouped client row, in the order the service returns them. The
        /// attendance counts are summed into totalAsistenciasClientes on the container. For
        /// example, counts of 3 and 5 give "8".
        /// </summary>
        private void CreaRankingClientesAsistencias(XmlNode nodoAbuelo, DateTime fechaInicial, DateTime fechaFinal)
        {
            var lista = Service.VentaHistory.GetTicketsAgrupadosByCLientByDateTotalAsistenciasByDay(fechaInicial,
                fechaFinal);
            if (lista.Count > 0)
            {
                // datos is a field shared across this partial class. Each instance helper
                // increments it once it has rows to write.
                datos++;
                decimal totalAsistencias;
                totalAsistencias = 0;
                var datosNode = AñadeElemento("Asistencias", string.Empty, nodoAbuelo);
                foreach (var ticket in lista)
                {
                    var itemNode = AñadeElemento("Asistencia", string.Empty, datosNode);
                    AñadeAtributo("Cliente", ticket.Nombre + " " + ticket.Apellidos, itemNode);
                    AñadeAtributo("Num_Tickets", ticket.CantidadTickets.ToString(), itemNode);
                    AñadeAtributo("CantidadAsistencias", ticket.CantidadAsistencias.ToString(), itemNode);
                    totalAsistencias += Convert.ToDecimal(ticket.CantidadAsistencias);
                }
                // The sum is added as an attribute of the Asistencias container after its children
                // are written. It is not currency-formatted.
                AñadeAtributo("totalAsistenciasClientes", totalAsistencias.ToString(), datosNode);
            }
        }

        /// <summary>
        /// Same document skeleton, with the new-clients section.
        /// </summary>
        private void LoadReportRankingClientesNuevos(DateTime fechaInicial, DateTime fechaFinal,
            ReportRunData data)
        {
            XmlDeclaration xmldecl;
            xmldecl = data.Data.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlNode root = data.Data.CreateNode(XmlNodeType.Document, "Informe", string.Empty);
            XmlNode trama = data.Data.CreateNode(XmlNodeType.Element, "Documento", string.Empty);
            data.Data.AppendChild(trama);

            XmlElement cabeceraEmpresa = data.Data.CreateElement("Cabecera");
            CreaCabeceraEmpresa(cabeceraEmpresa, "CLIENTES NUEVOS", Security.Current.Nombre);
            trama.AppendChild(cabeceraEmpresa);

            XmlElement nodeparameters = data.Data.CreateElement("Datos");
            CreaParametros(nodeparameters, fechaInicial, fechaFinal);
            CreaRankingClientesNuevos(nodeparameters, fechaInicial, fechaFinal);
            trama.AppendChild(nodeparameters);
        }

        /// <summary>
        /// Reuses the attendance grouping query, then loads each client record with one GetCliente
        /// call per row. Only clients whose FechaCreacion day falls between the two range days,
        /// both ends included, are written. The Asistencias container is added before that filter
        /// runs, so it can end up with no children.
        /// </summary>
        private void CreaRankingClientesNuevos(XmlNode nodoAbuelo, DateTime fechaInicial, DateTime fechaFinal)
        {
            var lista = Service.VentaHistory.GetTicketsAgrupadosByCLientByDateTotalAsistenciasByDay(fechaInicial,
                fechaFinal);
            if (lista.Count > 0)
            {
                datos++;

                var datosNode = AñadeElemento("Asistencias", string.Empty, nodoAbuelo);
                foreach (var ticket in lista)
                {
                    var cliente = Service.Venta.GetCliente(new ClienteRowKey {ClienteID = ticket.ClientID});
                    // Comparing .Date values ignores the time of day. A client created at 23:59 on
                    // fechaFinal's day is still included.
                    if (cliente.FechaCreacion.Date >= fechaInicial.Date)
                    {
                        if (cliente.FechaCreacion.Date <= fechaFinal.Date)
                        {
                            var itemNode = AñadeElemento("Asistencia", string.Empty, datosNode);
                            // Interpolating the DateTime uses its default ToString, which gives
                            // the date and time in the current culture.
                            AñadeAtributo("Creacion", $"{cliente.FechaCreacion}", itemNode);
                            AñadeAtributo("Cliente", ticket.Nombre + " " + ticket.Apellidos, itemNode);
                            // A null Email or TelefonoMovil becomes an empty attribute, not a
                            // missing one.
                            AñadeAtributo("Email", cliente.Email ?? "", itemNode);
                            AñadeAtributo("Telefono", cliente.TelefonoMovil ?? "", itemNode);
                            AñadeAtributo("Num_Tickets", ticket.CantidadTickets.ToString(), itemNode);
                            AñadeAtributo("CantidadAsistencias", ticket.CantidadAsistencias.ToString(), itemNode);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same document skeleton, with the sales ranking section.
        /// </summary>
        private void LoadReportRankingClientesVentas(DateTime fechaInicial, DateTime fechaFinal,
            ReportRunData data)
        {
            XmlDeclaration xmldecl;
            xmldecl = data.Data.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlNode root = data.Data.CreateNode(XmlNodeType.Document, "Informe", string.Empty);
            XmlNode trama = data.Data.CreateNode(XmlNodeType.Element, "Documento", string.Empty);
            data.Data.AppendChild(trama);

            XmlElement cabeceraEmpresa = data.Data.CreateElement("Cabecera");
            CreaCabeceraEmpresa(cabeceraEmpresa, "RANKING CLIENTES POR VENTAS", Security.Current.Nombre);
            trama.AppendChild(cabeceraEmpresa);

            XmlElement nodeparameters = data.Data.CreateElement("Datos");
            CreaParametros(nodeparameters, fechaInicial, fechaFinal);
            CreaRankingClientesVentas(nodeparameters, fechaInicial, fechaFinal);
            trama.AppendChild(nodeparameters);
        }

        /// <summary>
        /// Writes one Ticket per client sales row with the client's name, ticket count and currency
        /// total. The local totalAsistencias accumulates the sales totals here, so 120.50 and 79.50
        /// produce a totalVentasClientes of 200.00 in currency format.
        /// </summary>
        private void CreaRankingClientesVentas(XmlNode nodoAbuelo, DateTime fechaInicial, DateTime fechaFinal)
        {
            var lista = Service.VentaHistory.GetTicketsAgrupadosByCLientByDateTotalVentas(fechaInicial, fechaFinal);
            if (lista.Count > 0)
            {
                datos++;
                decimal totalAsistencias;
                totalAsistencias = 0;
                var datosNode = AñadeElemento("Tickets", string.Empty, nodoAbuelo);
                foreach (var ticket in lista)
                {
                    var itemNode = AñadeElemento("Ticket", string.Empty, datosNode);
                    AñadeAtributo("Cliente", ticket.Nombre + " " + ticket.Apellidos, itemNode);
                    AñadeAtributo("Num_Tickets", ticket.CantidadTickets.ToString(), itemNode);
                    AñadeAtributo("Total", ticket.TotalVentasCliente.ToString("c"), itemNode);
                    totalAsistencias += Convert.ToDecimal(ticket.TotalVentasCliente);
                }
                AñadeAtributo("totalVentasClientes", totalAsistencias.ToString("c"), datosNode);
            }
        }

        /// <summary>
        /// Same document skeleton, with the card movement section.
        /// </summary>
        private void LoadReportMovimientosTarjetas(DateTime fechaInicial, DateTime fechaFinal,
            ReportRunData data)
        {
            XmlDeclaration xmldecl;
            xmldecl = data.Data.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlNode root = data.Data.CreateNode(XmlNodeType.Document, "Informe", string.Empty);
            XmlNode trama = data.Data.CreateNode(XmlNodeType.Element, "Documento", string.Empty);
            data.Data.AppendChild(trama);

            XmlElement cabeceraEmpresa = data.Data.CreateElement("Cabecera");
            CreaCabeceraEmpresa(cabeceraEmpresa, "MOVIMIENTOS TARJETAS", Security.Current.Nombre);
            trama.AppendChild(cabeceraEmpresa);

            XmlElement nodeparameters = data.Data.CreateElement("Datos");
            CreaParametros(nodeparameters, fechaInicial, fechaFinal);
            CreaMovimientoTarjetas(nodeparameters, fechaInicial, fechaFinal);
            trama.AppendChild(nodeparameters);
        }

        /// <summary>
        /// Writes one Tarjeta per card movement. Movements that pay a ticket also load that ticket
        /// and its client to add the ticket code, client name, base and tax. Every movement's
        /// Importe goes into the Total attribute and into totalMovTarjetas.
        /// </summary>
        private void CreaMovimientoTarjetas(XmlNode nodoAbuelo, DateTime fechaInicial, DateTime fechaFinal)
        {
            var lista = Service.Venta.GetTarjetaMovimientos(fechaInicial, fechaFinal);
            if (lista.Count > 0)
            {
                datos++;
                decimal totalgeneral;
                totalgeneral = 0;
                var datosNode = AñadeElemento("Tarjetas", string.Empty, nodoAbuelo);
                foreach (var movimiento in lista)
                {
                    var itemNode = AñadeElemento("Tarjeta", string.Empty, datosNode);
                    // In a custom format string, "/" is replaced by the current culture's date
                    // separator.
                    AñadeAtributo("Fecha", movimiento.Fecha.ToString("dd/MM/yyyy"), itemNode);
                    AñadeAtributo("Hora", movimiento.Fecha.ToString("HH:mm"), itemNode);
                    AñadeAtributo("Origen", movimiento.Origen, itemNode);
                    // Only ticket payments cost two extra service calls. Other movements carry
                    // just the date, time, origin and total.
                    if (movimiento.EsPagoTicket)
                    {
                        var ticket = Service.Venta.GetTicket(new TicketRowKey {TicketID = movimiento.TicketID});
                        var cliente = Service.Venta.GetCliente(new ClienteRowKey {ClienteID = ticket.ClienteID});
                        AñadeAtributo("CodigoTicket", ticket.TicketCode, itemNode);
                        AñadeAtributo("Cliente", cliente.Nombre + " " + cliente.Apellidos, itemNode);
                        // The base is the movement amount minus the ticket's tax. A 121.00
                        // movement on a ticket with 21.00 tax gives a BaseImponible of 100.00 and
                        // an Iva of 21.00.
                        AñadeAtributo("BaseImponible", (movimiento.Importe - ticket.ImporteImpuesto).ToString("c"),
                            itemNode);
                        AñadeAtributo("Iva", ticket.ImporteImpuesto.ToString("c"), itemNode);
                    }
                    AñadeAtributo("Total", movimiento.Importe.ToString("c"), itemNode);
                    totalgeneral += movimiento.Importe;
                }
                AñadeAtributo("totalMovTarjetas", totalgeneral.ToString("c"), datosNode);
            }
        }

        #region Informe TicketAgrupado

        /// <summary>
        /// Per-day ticket summary followed by a billing breakdown by tax type, both written into
        /// the same Datos element.
        /// </summary>
        private void LoadReportHistorialTicketsAgrupadoXml(DateTime fechaInicial, DateTime fechaFinal,
            ReportRunData data)
        {
            XmlDeclaration xmldecl;
            xmldecl = data.Data.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlNode root = data.Data.CreateNode(XmlNodeType.Document, "Informe", string.Empty);
            XmlNode trama = data.Data.CreateNode(XmlNodeType.Element, "Documento", string.Empty);
            data.Data.AppendChild(trama);

            XmlElement cabeceraEmpresa = data.Data.CreateElement("Cabecera");
            CreaCabeceraEmpresa(cabeceraEmpresa, "HISTORIAL DE OPERACIONES AGRUPADO POR DÍA", Security.Current.Nombre);
            trama.AppendChild(cabeceraEmpresa);

            XmlElement nodeparameters = data.Data.CreateElement("Datos");
            CreaParametros(nodeparameters, fechaInicial, fechaFinal);
            CreaTicketsAgrupadoHistory(nodeparameters, fechaInicial, fechaFinal);
            CreaDatosFacturacionTicketsAgrupados(nodeparameters, fechaInicial, fechaFinal);
            trama.AppendChild(nodeparameters);
        }

        /// <summary>
        /// Writes one TicketAgrupado per day record. Each one carries a spelled-out date label, the
        /// ticket count and the cash, card, other and total amounts. The four running totals are
        /// added to the TicketsAgrupados container after the loop.
        /// </summary>
        private void CreaTicketsAgrupadoHistory(XmlNode nodoAbuelo, DateTime fechaInicial, DateTime fechaFinal)
        {
            var tickets = Service.VentaHistory.GetTicketsAgrupadosInformeByDate(fechaInicial, fechaFinal);

            decimal total = 0, efectivo = 0, tarjeta = 0, otros = 0;
            if (tickets.Count > 0)
            {
                datos++;
                var dt = new DataTable();

                dt.Columns.Add("Dia");
                dt.Columns.Add("Fecha");
                dt.Columns.Add("NumTicket");
                dt.Columns.Add("Efectivo");
                dt.Columns.Add("Tarjeta");
                dt.Columns.Add("Otros");
                dt.Columns.Add("Total");

                foreach (var row in tickets)
                {
                    var fecha = row.day;
                    // The "/" in the format is the culture date separator. Where that separator is
                    // "/", the replace produces text such as "05 de marzo de" followed by the
                    // year; the spaces come from the format string.
                    var value = fecha.ToString("dd / MMMM / yyyy").Replace("/", "de");

                    dt.DefaultView.RowFilter = string.Format("Fecha = '{0}'", value);
                    var dtrow = dt.NewRow();
                    // Appends the weekday name from CurrentUICulture with its first letter
                    // upper-cased, after two spaces and in parentheses, for example "(Martes)".
                    // The month name above comes from CurrentCulture.
                    dtrow["Fecha"] = string.Format("{0}  ({1})", value,
                        char.ToUpper(fecha.ToString("dddd", CultureInfo.CurrentUICulture)[0]) +
                        fecha.ToString("dddd", CultureInfo.CurrentUICulture).Substring(1));
                    dtrow["NumTicket"] = row.numTicket;
                    dtrow["Total"] = row.total;
                    dtrow["Efectivo"] = row.pagoEfectivo;
                    dtrow["Tarjeta"] = row.pagoTarjeta;
                    // Otros folds credit, points, invitation and other payments into one figure.
                    // Cash and card stay separate.
                    dtrow["Otros"] = row.pagoCredito + row.pagoPuntos + row.pagoInvitacion + row.pagoOtros;
                    dt.Rows.Add(dtrow);
                }
                // Clears the filter so the view yields every added day row, in insertion order.
                dt.DefaultView.RowFilter = string.Empty;

                if (dt.DefaultView.Count > 0)
                {
                    var datosNode = AñadeElemento("TicketsAgrupados", string.Empty, nodoAbuelo);
                    foreach (DataRowView lin in dt.DefaultView)
                    {
                        var itemNode = AñadeElemento("TicketAgrupado", string.Empty, datosNode);
                        AñadeAtributo("Fecha", lin["Fecha"].ToString(), itemNode);
                        AñadeAtributo("NumTicket", lin["NumTicket"].ToString(), itemNode);
                        AñadeAtributo("Total", Convert.ToDecimal(lin["Total"]).ToString("c"), itemNode);
                        AñadeAtributo("Efectivo", Convert.ToDecimal(lin["Efectivo"]).ToString("c"), itemNode);
                        AñadeAtributo("Tarjeta", Convert.ToDecimal(lin["Tarjeta"]).ToString("c"), itemNode);
                        AñadeAtributo("Otros", Convert.ToDecimal(lin["Otros"]).ToString("c"), itemNode);
                        // The totals are summed from the same parsed values that were written, so
                        // the container totals match the sum of the rows shown.
                        efectivo += Convert.ToDecimal(lin["Efectivo"]);
                        tarjeta += Convert.ToDecimal(lin["Tarjeta"]);
                        otros += Convert.ToDecimal(lin["Otros"]);
                        total += Convert.ToDecimal(lin["Total"]);
                    }

                    AñadeAtributo("TotalEfectivo", efectivo.ToString("c"), datosNode);
                    AñadeAtributo("TotalTarjeta", tarjeta.ToString("c"), datosNode);
                    AñadeAtributo("TotalOtros", otros.ToString("c"), datosNode);
                    AñadeAtributo("TotalAbsoluto", total.ToString("c"), datosNode);
                }
            }
        }

        /// <summary>
        /// Writes one TipoImpuesto per billing line under datosFacturacion, then a separate
        /// TotalTicketsAgrupados/TotalTicketAgrupado element with the summed figures. The
        /// accumulators start as 0.0, so they are doubles. TotalAbsoluto sums FacturacionConIVA,
        /// while TotalConIVA on datosFacturacion adds the base total and the tax total.
        /// </summary>
        private static void CreaDatosFacturacionTicketsAgrupados(XmlNode nodoAbuelo, DateTime fechaInicial,
            DateTime fechaFinal)
        {
            var lista = Service.VentaHistory.GetDatosFacturacion(fechaInicial, fechaFinal);

            if (lista.Count > 0)
            {
                var totalBase = 0.0;
                var totalImpuesto = 0.0;
                var totalDescuentos = 0.0;
                double totalConIVA = 0.0;

                var datosNode = AñadeElemento("datosFacturacion", string.Empty, nodoAbuelo);
                foreach (var linea in lista)
                {
                    totalBase += linea.FacturacionSinIVA;
                    totalImpuesto += linea.IVA;
                    totalDescuentos += linea.Descuentos;
                    totalConIVA += linea.FacturacionConIVA;
                    var itemNode = AñadeElemento("TipoImpuesto", string.Empty, datosNode);
                    // When the tax has no name, the label is built from its rate: a rate that
                    // prints as 21 gives "(Imp.) 21%".
                    var porcentaje = string.IsNullOrEmpty(linea.NombreImpuesto)
                        ? "(Imp.) " + linea.PorcImpuesto.ToString() + "%"
                        : linea.NombreImpuesto;
                    AñadeAtributo("porcImpuesto", porcentaje, itemNode);
                    AñadeAtributo("FacturacionSinIVA", linea.FacturacionSinIVA.ToString("c"), itemNode);
                    AñadeAtributo("FacturacionConIVA", linea.FacturacionConIVA.ToString("c"), itemNode);
                    AñadeAtributo("IVA", linea.IVA.ToString("c"), itemNode);
                }

                // This totals element is a sibling of datosFacturacion under Datos, not a child of
                // it.
                var datosNodeTotales = AñadeElemento("TotalTicketsAgrupados", string.Empty, nodoAbuelo);
                var itemNodeTotales = AñadeElemento("TotalTicketAgrupado", string.Empty, datosNodeTotales);
                AñadeAtributo("TotalBase", totalBase.ToString("c"), itemNodeTotales);
                AñadeAtributo("TotalImpuesto", totalImpuesto.ToString("c"), itemNodeTotales);
                AñadeAtributo("TotalAbsoluto", totalConIVA.ToString("c"), itemNodeTotales);

                // The container attributes are added after the loop, so they hold the full sums
                // over all lines.
                AñadeAtributo("TotalSinIVA", totalBase.ToString("c"), datosNode);
                AñadeAtributo("TotalIVA", totalImpuesto.ToString("c"), datosNode);
                AñadeAtributo("TotalConIVA", (totalBase + totalImpuesto).ToString("c"), datosNode);
                AñadeAtributo("TotalDescuentos", totalDescuentos.ToString("c"), datosNode);
            }
        }

        #endregion

        #region Informe Tickets

        /// <summary>
        /// Per-ticket history followed by its billing breakdown, written into the same Datos
        /// element.
        /// </summary>
        private void LoadReportHistorialTicketsXml(DateTime fechaInicial, DateTime fechaFinal,
            ReportRunData data)
        {
            XmlDeclaration xmldecl;
            xmldecl = data.Data.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlNode root = data.Data.CreateNode(XmlNodeType.Document, "Informe", string.Empty);
            XmlNode trama = data.Data.CreateNode(XmlNodeType.Element, "Documento", string.Empty);
            data.Data.AppendChild(trama);

            XmlElement cabeceraEmpresa = data.Data.CreateElement("Cabecera");
            CreaCabeceraEmpresa(cabeceraEmpresa, "HISTORIAL DE OPERACIONES", Security.Current.Nombre);
            trama.AppendChild(cabeceraEmpresa);

            XmlElement nodeparameters = data.Data.CreateElement("Datos");
            CreaParametros(nodeparameters, fechaInicial, fechaFinal);
            CreaTicketsHistory(nodeparameters, fechaInicial, fechaFinal);
            CreaDatosFacturacionTickets(nodeparameters, fechaInicial, fechaFinal);
            trama.AppendChild(nodeparameters);
        }

        /// <summary>
        /// For each ticket record, loads the ticket, its client and its payments, splits the
        /// payment amounts by type into columns, and stages one DataTable row. It then writes one
        /// Ticket element per row and adds the cash, card, tax, other and grand totals to the
        /// Tickets container. Every record costs three service calls.
        /// </summary>
        private void CreaTicketsHistory(XmlNode nodoAbuelo, DateTime fechaInicial, DateTime fechaFinal)
        {
            var tickets = Service.VentaHistory.GetTicketsExtensoInformeByDate(fechaInicial, fechaFinal);

            decimal total = 0, efectivo = 0, tarjeta = 0, otros = 0;
            decimal impuestos = 0;
            if (tickets.Count > 0)
            {
                datos++;
                var dt = new DataTable();

                dt.Columns.Add("TicketCode");
                dt.Columns.Add("FechaHora");
                dt.Columns.Add("BaseImponible");
                dt.Columns.Add("ImporteImpuesto");
                dt.Columns.Add("Efectivo");
                dt.Columns.Add("Tarjeta");
                dt.Columns.Add("Otros");
                dt.Columns.Add("Tipo");
                dt.Columns.Add("Concepto");
                dt.Columns.Add("Imp");
                dt.Columns.Add("Total");
                dt.Columns.Add("Nombre");
                dt.Columns.Add("DNI");
                dt.Columns.Add("Direccion");
                dt.Columns.Add("Telefono");
                dt.Columns.Add("Email");

                foreach (var row in tickets)
                {
                    var ticket = Service.Venta.GetTicket(new TicketRowKey {TicketID = row.TicketID});
                    // The client is found through the loaded ticket's ClienteID, so the ticket
                    // lookup must come first.
                    var cliente = Service.Venta.GetCliente(new ClienteRowKey {ClienteID = ticket.ClienteID});

                    var fecha = row.FechaHora;
                    var fechaHora = string.Format("{0} {1}", fecha.ToShortDateString(),
                        fecha.ToString("HH:mm"));
                    dt.DefaultView.RowFilter = string.Format("FechaHora = '{0}'", fechaHora);

                    decimal efect, tarj, cred, punt, invit, creditos;
                    // The per-payment accumulators and the Tipo/Concepto text restart at zero and
                    // empty for each ticket.
                    efect = tarj = cred = punt = invit = creditos = 0;
                    var tipo = string.Empty;
                    var concepto = string.Empty;

                    foreach (var pago in Service.VentaHistory.GetPagosTicket(new TicketRowKey
                    {
                        TicketID = row.TicketID
                    }))
                    {
                        // PagoTipoID 2 goes to Efectivo and 4 to Tarjeta. Ids 1, 3, 5, 6 and 7 all
                        // end up in Otros, and any other id is dropped from every column. For
                        // example, payments of 30 with id 2, 20 with id 4 and 5 with id 7 give
                        // Efectivo 30, Tarjeta 20 and Otros 5.
                        switch (pago.PagoTipoID)
                        {
                            case 1:
                                creditos += pago.Importe;
                                break;
                            case 2:
                                efect += pago.Importe;
                                break;
                            case 3:
                                cred += pago.Importe;
                                break;
                            case 4:
                                tarj += pago.Importe;
                                break;
                            case 5:
                                punt += pago.Importe;
                                // If a ticket has several type 5 payments, the Tipo and Concepto
                                // of the last one seen are kept.
                                tipo = pago.Dato1;
                                concepto = pago.Dato2;
                                break;
                            case 6:
                                invit += pago.Importe;
                                break;
                            case 7:
                                creditos += pago.Importe;
                                break;
                            default:
                                break;
                        }
                    }

                    var dtrow = dt.NewRow();
                    dtrow["TicketCode"] = row.TicketCode;
                    dtrow["FechaHora"] = fechaHora;
                    dtrow["Efectivo"] = efect;
                    dtrow["Tarjeta"] = tarj;
                    // Otros is the sum of the four non-cash, non-card accumulators.
                    dtrow["Otros"] = cred + creditos + invit + punt;
                    dtrow["Tipo"] = tipo;
                    dtrow["Concepto"] = concepto;
                    dtrow["Imp"] = row.ImporteImpuesto;
                    dtrow["Total"] = row.Total;
                    dtrow["Nombre"] = cliente.Nombre;
                    dtrow["DNI"] = cliente.Nif;
                    dtrow["Direccion"] = cliente.Domicilio;
                    // Only the phone number is coalesced to empty. The other client fields are
                    // stored as they come back.
                    dtrow["Telefono"] = cliente.TelefonoMovil ?? "";
                    dtrow["Email"] = cliente.Email;
                    dt.Rows.Add(dtrow);
                }
                // Clears the filter so the view yields every staged ticket row, in insertion
                // order.
                dt.DefaultView.RowFilter = string.Empty;

                if (dt.DefaultView.Count > 0)
                {
                    datos++;
                    var datosNode = AñadeElemento("Tickets", string.Empty, nodoAbuelo);
                    foreach (DataRowView lin in dt.DefaultView)
                    {
                        decimal baseimp = 0;
                        var itemNode = AñadeElemento("Ticket", string.Empty, datosNode);
                        AñadeAtributo("TicketCode", lin["TicketCode"].ToString(), itemNode);
                        AñadeAtributo("FechaHora", lin["FechaHora"].ToString(), itemNode);
                        AñadeAtributo("Efectivo", Convert.ToDecimal(lin["Efectivo"]).ToString("c"), itemNode);
                        AñadeAtributo("Tarjeta", Convert.ToDecimal(lin["Tarjeta"]).ToString("c"), itemNode);
                        AñadeAtributo("Otros", Convert.ToDecimal(lin["Otros"]).ToString("c"), itemNode);
                        AñadeAtributo("Tipo", lin["Tipo"].ToString(), itemNode);
                        AñadeAtributo("Concepto", lin["Concepto"].ToString(), itemNode);
                        // The base is Total minus Imp. Multiplying by 100, truncating and dividing
                        // drops anything past two decimals instead of rounding: 12.399 gives
                        // 12.39, and -12.399 gives -12.39. The Impuesto attribute is not
                        // truncated, so BaseImponible plus Impuesto can come out below Total by
                        // less than one cent.
                        baseimp = Convert.ToDecimal(lin["Total"]) - Convert.ToDecimal(lin["Imp"]);
                        AñadeAtributo("BaseImponible", (Math.Truncate(baseimp*100)/100).ToString("c"), itemNode);
                        AñadeAtributo("Impuesto", Convert.ToDecimal(lin["Imp"]).ToString("c"), itemNode);
                        AñadeAtributo("Total", Convert.ToDecimal(lin["Total"]).ToString("c"), itemNode);
                        AñadeAtributo("Cliente", lin["Nombre"].ToString(), itemNode);
                        AñadeAtributo("DNI", lin["DNI"].ToString(), itemNode);
                        AñadeAtributo("Direccion", lin["Direccion"].ToString(), itemNode);
                        AñadeAtributo("Telefono", lin["Telefono"].ToString(), itemNode);
                        AñadeAtributo("Email", lin["Email"].ToString(), itemNode);
                        efectivo += Convert.ToDecimal(lin["Efectivo"]);
                        tarjeta += Convert.ToDecimal(lin["Tarjeta"]);
                        otros += Convert.ToDecimal(lin["Otros"]);
                        total += Convert.ToDecimal(lin["Total"]);
                        // The tax total sums Imp from every row, matching the Impuesto attributes
                        // that were written.
                        impuestos += Convert.ToDecimal(lin["Imp"]);
                    }

                    AñadeAtributo("TotalEfectivo", efectivo.ToString("c"), datosNode);
                    AñadeAtributo("TotalTarjeta", tarjeta.ToString("c"), datosNode);
                    AñadeAtributo("TotalImpuestos", impuestos.ToString("c"), datosNode);
                    AñadeAtributo("TotalOtros", otros.ToString("c"), datosNode);
                    AñadeAtributo("TotalAbsoluto", total.ToString("c"), datosNode);
                }
            }
        }
        #endregion
    }
}
