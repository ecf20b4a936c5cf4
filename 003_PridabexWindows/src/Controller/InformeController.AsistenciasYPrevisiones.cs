/*
 * Builds the XML data of several reports: sales per employee, attendance, vacations, a comparison
 * of two periods of cash-box figures, and sales by family. Each LoadReport…XML method creates a
 * Documento element on data.Data and fills a Cabecera node through CreaCabeceraEmpresa. It also
 * fills a Datos node through CreaParametros and one Crea… builder, then attaches both. The
 * builders read rows from the Service facades and hang elements and attributes off the node they
 * receive, through AñadeElemento and AñadeAtributo. The shared counter datos grows each time a
 * builder finds rows for a section; the attendance and comparison builders have no such step.
 */
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Localization;
using Pridabex.Windows.Source;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Xml;

namespace Pridabex.Windows.Controller
{
    using Empleado = ixsaNex.Pridabex.Data.Entities.Empleado;

    internal partial class InformeController : Pridabex.Windows.Source.BaseController
    {
        #region Private Methods

        /// <summary>
        /// Writes one Empleado element per employee in the given list, in list order, under a
        /// single InformeEmpleados node. Each employee's sale lines for the date range go inside
        /// it, followed by their currency total.
        /// </summary>
        private void CreaInformePorEmpleado(XmlNode nodoAbuelo, DateTime fechaInicial, DateTime fechaFinal, List<Empleado> empleados)
        {
            // Every employee below hangs off this one container, so the report keeps the caller's
            // employee order.
            XmlNode nodoInformeEmpleado = AñadeElemento("InformeEmpleados", string.Empty, nodoAbuelo);

            foreach (Empleado empleado in empleados)
            {
                // Running sum of TotalLinea for this employee only. It restarts at zero for each
                // employee, so one employee's total never carries into the next.
                decimal? totalVenta = 0;

                // The Empleado element and its name are written before the sales query. An
                // employee with no sales in the range still appears, with just a name and no
                // Ventas or TotalVentas child.
                XmlNode nodoEmpleado = AñadeElemento("Empleado", string.Empty, nodoInformeEmpleado);
                AñadeAtributo("NombreEmpleado", string.Format("{0} {1}", empleado.Nombre, empleado.Apellidos), nodoEmpleado);

                // Sales are fetched per employee, so the number of service calls equals the number
                // of employees passed in.
                List<HistorialVentasItem> datosInforme = Service.InformesVentasProductoService.GetVentasPorEmpleadoEnInformeEmpleados(empleado.EmpleadoID, fechaInicial, fechaFinal);

                if (datosInforme.Count > 0)
                {
                    // datos counts employees that have at least one sale, not individual sale
                    // lines.
                    datos++;                    
                    XmlNode nodoHistorialVentas = AñadeElemento("Ventas", string.Empty, nodoEmpleado);

                    foreach (HistorialVentasItem ventaEmpleado in datosInforme)
                    {
                        XmlNode nodoVentaEmpleado = AñadeElemento("Venta", string.Empty, nodoHistorialVentas);
                        // FechaHora uses the parameterless ToString, so date and time appear in
                        // the current culture's default long form.
                        AñadeAtributo("Fecha", ventaEmpleado.FechaHora.ToString(), nodoVentaEmpleado);
                        AñadeAtributo("Nombre", ventaEmpleado.Nombre, nodoVentaEmpleado);
                        AñadeAtributo("Cant", ventaEmpleado.Cantidad.ToString(), nodoVentaEmpleado);
                        AñadeAtributo("Tipo", ventaEmpleado.Tipo, nodoVentaEmpleado);
                        AñadeAtributo("Linea", ventaEmpleado.Linea, nodoVentaEmpleado);
                        // PorcComision is held as a whole percentage and is divided by 100 because
                        // the "p" format multiplies by 100. For example, 15 becomes 0.15, which
                        // "p" renders as 15 percent with the current culture's decimals and
                        // symbol.
                        AñadeAtributo("Porcentaje", (ventaEmpleado.PorcComision / 100).ToString("p"), nodoVentaEmpleado);
                        // "c" formats with the current culture's currency symbol and decimals. The
                        // report text therefore depends on the machine's regional settings.
                        AñadeAtributo("PVP", ventaEmpleado.Pvp.ToString("c"), nodoVentaEmpleado);
                        AñadeAtributo("TotalPVP", ventaEmpleado.TotalLinea.ToString("c"), nodoVentaEmpleado);
                        // The total uses TotalLinea, the line amount, not the unit PVP above. It
                        // matches the sum of the TotalPVP attributes.
                        totalVenta += ventaEmpleado.TotalLinea;
                    }

                    // The total sits beside Ventas under the same Empleado node, not inside
                    // Ventas.
                    XmlNode nodoTotalVentaEmpleado = AñadeElemento("TotalVentas", string.Empty, nodoEmpleado);
                    // totalVenta started at zero, so .Value is read from the accumulated sum.
                    AñadeAtributo("TotalVentas", totalVenta.Value.ToString("c"), nodoTotalVentaEmpleado);
                }
            }
        }

        /// <summary>
        /// Attendance report: a header titled "Informe Asistencias" with the current user's name,
        /// then the date parameters and one row per active employee per day of the range.
        /// </summary>
        private void LoadReportInformeAsistenciasXML(DateTime fechaInicial, DateTime fechaFinal, ReportRunData data)
        {
            data.Data.CreateXmlDeclaration("1.0", "utf-8", null);
            data.Data.CreateNode(XmlNodeType.Document, "Informe", string.Empty);
            var xmlnodeDocumento = data.Data.CreateNode(XmlNodeType.Element, "Documento", string.Empty);
            // Documento is appended before its children are built. Cabecera and Datos are filled
            // first and then attached, so the order in the output is Cabecera followed by Datos.
            data.Data.AppendChild(xmlnodeDocumento);

            XmlNode nodoCabecera = data.Data.CreateElement("Cabecera");
            this.CreaCabeceraEmpresa(nodoCabecera, "Informe Asistencias", Source.Security.Current.Nombre);
            xmlnodeDocumento.AppendChild(nodoCabecera);

            XmlNode nodoDatos = data.Data.CreateElement("Datos");
            // Parameters are written into Datos before the attendance body, so they appear first
            // inside it.
            this.CreaParametros(nodoDatos, fechaInicial, fechaFinal);
            this.CreaInformePorAsistencia(nodoDatos, fechaInicial, fechaFinal);
            xmlnodeDocumento.AppendChild(nodoDatos);            
        }

        /// <summary>
        /// Expands the range into one entry per calendar day for every active employee. Each day
        /// records the vacation flag, the sorted clock times, and worked time from pairing those
        /// times. Day totals are summed into a total per employee.
        /// </summary>
        private void CreaInformePorAsistencia(XmlNode nodoAbuelo, DateTime fechaInicial, DateTime fechaFinal)
        {
            // The full employee list is loaded here; inactive employees are filtered out below.
            var listaEmpleado = Service.Centro.GetEmpleados();

            // All attendance rows for the range come back in one call, with null as the first
            // argument. They are split per employee and per day in memory below.
            var detAsistencia = Service.InformeAsistencia.GetAsistenciasPorEmpleadoEnInformeAsistencias(null, fechaInicial, fechaFinal);

            // Builds one DateTime per day, inclusive of both ends. For example, 1 to 3 March gives
            // Days = 2, so Range(0, 3) yields 1, 2 and 3 March, and equal dates yield one day. If
            // fechaFinal is earlier, the count goes negative and Enumerable.Range throws.
            var listaFecha = Enumerable.Range(0, 1 + fechaFinal.Subtract(fechaInicial).Days).Select(offset => fechaInicial.AddDays(offset)).ToArray();

            var informeEmpleado = AñadeElemento("InformeAsistencias", string.Empty, nodoAbuelo);

            // Flattens attendance rows into single clock times. Every row contributes its entry
            // time, and rows with a HoraSalida also contribute the exit time. Fecha is set from
            // HoraEntrada in both cases, but matching below uses Hora.
            var listaHora = detAsistencia.Select(u => new InfEmpleadoHora { EmpleadoId = u.EmpleadoID, Fecha = u.HoraEntrada, Hora = u.HoraEntrada })
                .Union(detAsistencia.Where(u => u.HoraSalida.HasValue)
                .Select(u => new InfEmpleadoHora { EmpleadoId = u.EmpleadoID, Fecha = u.HoraEntrada, Hora = (DateTime)u.HoraSalida })).ToList();

            // Only employees with Activo set get a section in this report.
            var listaEmpleados = listaEmpleado.Where(e => e.Activo).ToList();

            var listaDiasVacaciones = Service.Centro.GetHistorialVacaciones(fechaInicial, fechaFinal);
            // For each active employee, every day of the range gets its own entry. TotalHoras
            // starts at zero and is filled in by the loop below.
            var listaFechaEmpleado = listaEmpleados.Select(e => new InfEmpleado {
                Nombre = e.ToString(),
                EmpleadoId = e.EmpleadoID,
                TotalHoras = TimeSpan.Zero,
                Fechas = listaFecha.Select(f => new InfEmpleadoFecha {
                    Fecha = f,
                    TotalHoras = TimeSpan.Zero,
                    Vacaciones = listaDiasVacaciones.Any(v => v.EmpleadoID == e.EmpleadoID && v.Fecha.Date == f.Date),
                    Horas = listaHora.Where(h => h.Hora.Date == f.Date && h.EmpleadoId == e.EmpleadoID).Select(h => h.Hora).OrderBy(h => h).ToArray(),
                }).ToArray()
            }).ToList();

            foreach (InfEmpleado itEmpleadoFecha in listaFechaEmpleado)
            {
                // Accumulates this employee's worked time across all days of the range.
                TimeSpan totalHoras = TimeSpan.Zero;
                var informeFecha = AñadeElemento("Empleado", string.Empty, informeEmpleado);
                AñadeAtributo("NombreEmpleado", itEmpleadoFecha.Nombre, informeFecha);

                foreach (InfEmpleadoFecha itFecha in itEmpleadoFecha.Fechas)
                {
                    // totalTime is this day's worked time. timeExit holds the pending entry time
                    // of an open pair, with TimeSpan.Zero meaning no pair is open.
                    TimeSpan totalTime = TimeSpan.Zero;
                    TimeSpan timeExit = TimeSpan.Zero;
                    var informeFechaHora = AñadeElemento("Fecha", string.Empty, informeFecha);
                    // Day label such as the short date followed by the weekday name, both in the
                    // current culture.
                    AñadeAtributo("Dia", string.Format(CultureInfo.CurrentCulture, "{0:d}  -  {1}", itFecha.Fecha.Date, CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(itFecha.Fecha.DayOfWeek)), informeFechaHora);

                    // DiaVacaciones is always written, as "V" or as an empty string, so each Fecha
                    // element carries the attribute.
                    if (itFecha.Vacaciones)
                    {
                        AñadeAtributo("DiaVacaciones", "V", informeFechaHora);
                    }
                    else
                    {
                        AñadeAtributo("DiaVacaciones", string.Empty, informeFechaHora);
                    }
                    // Sorted times are paired in order: first is entry, second is exit, and so on.
                    // For example, 09:00, 13:00, 15:00 and 19:00 give 4h + 4h = 8h. With an odd
                    // count the last time opens a pair that never closes and adds nothing.
                    foreach (var it in itFecha.Horas)
                    {
                        // A time exactly at midnight is skipped entirely. It is neither paired nor
                        // listed, because zero is also the marker for no open pair.
                        if (it.TimeOfDay != TimeSpan.Zero)
                        {
                            if (timeExit == TimeSpan.Zero)
                                timeExit = it.TimeOfDay;
                            else
                            {
                                // Difference between this time and the pending entry; the pair is
                                // then closed by resetting the marker.
                                totalTime += (it.TimeOfDay - timeExit);
                                timeExit = TimeSpan.Zero;
                            }
                            // Every non-midnight time is listed as an HH:mm Hora element, whether
                            // it opened or closed a pair.
                            var informeHora = AñadeElemento("Hora", string.Empty, informeFechaHora);
                            AñadeAtributo("Horario", it.ToString("HH:mm", CultureInfo.CurrentCulture), informeHora);
                        }
                    }

                    // The day total is stored on the day entry and also added to the employee's
                    // running sum.
                    itFecha.TotalHoras = totalTime;
                    totalHoras += totalTime;
                    // The day total uses the Hours and Minutes components. Within one calendar
                    // date the pairs stay under 24 hours, so no whole days are lost.
                    AñadeAtributo("TotalHorasDia", string.Format(CultureInfo.CurrentCulture, "{0:00}:{1:00}", itFecha.TotalHoras.Hours, itFecha.TotalHoras.Minutes), informeFechaHora);
                }
                itEmpleadoFecha.TotalHoras = totalHoras;
                // The employee total uses Math.Floor(TotalHours) rather than Hours, so totals past
                // a day still print in full. For example, 42h30m prints as "42:30", not "18:30".
                AñadeAtributo("TotalHorasEmpleado", string.Format(CultureInfo.CurrentCulture, "{0:00}:{1:00}", Math.Floor(itEmpleadoFecha.TotalHoras.TotalHours), itEmpleadoFecha.TotalHoras.Minutes), informeFecha);

            }
        }

        /// <summary>
        /// Vacation report: a header titled "Informe Vacaciones", the date parameters, and the
        /// vacation days of each active employee.
        /// </summary>
        private void LoadReportInformeVacacionesXML(DateTime fechaInicial, DateTime fechaFinal, ReportRunData data)
        {
            data.Data.CreateXmlDeclaration("1.0", "utf-8", null);
            data.Data.CreateNode(XmlNodeType.Document, "Informe", string.Empty);
            var xmlnodeDocumento = data.Data.CreateNode(XmlNodeType.Element, "Documento", string.Empty);
            data.Data.AppendChild(xmlnodeDocumento);

            XmlNode nodoCabecera = data.Data.CreateElement("Cabecera");
            this.CreaCabeceraEmpresa(nodoCabecera, "Informe Vacaciones", Source.Security.Current.Nombre);
            xmlnodeDocumento.AppendChild(nodoCabecera);

            XmlNode nodoDatos = data.Data.CreateElement("Datos");
            this.CreaParametros(nodoDatos, fechaInicial, fechaFinal);

            // Only active employees are listed, in the order GetEmpleados returns them.
            List<Empleado> empleados = Service.Centro.GetEmpleados().Where(e => e.Activo.Equals(true)).ToList();
            this.CreaListadoHistorialVacaciones(nodoDatos, fechaInicial, fechaFinal, empleados);
            xmlnodeDocumento.AppendChild(nodoDatos);
        }
        /// <summary>
        /// Writes one Empleado element per employee under InformeVacaciones. For those with
        /// vacation rows in the range, it adds each day and a count.
        /// </summary>
        private void CreaListadoHistorialVacaciones(System.Xml.XmlNode nodoAbuelo, System.DateTime fechaInicial, System.DateTime fechaFinal, List<Empleado> empleados)
        {
            System.Xml.XmlNode nodoInformeEmpleado = AñadeElemento("InformeVacaciones", string.Empty, nodoAbuelo);

            foreach (Empleado empleado in empleados)
            {
                // As in the sales report, the employee element is written even when no vacation
                // rows follow.
                XmlNode nodoEmpleado = AñadeElemento("Empleado", string.Empty, nodoInformeEmpleado);
                AñadeAtributo("NombreEmpleado", string.Format("{0} {1}", empleado.Nombre, empleado.Apellidos), nodoEmpleado);

                List<EmpleadoVacacionRow> datosInforme = Service.Centro.GetEmpleadoVacacionByEmployee(empleado.EmpleadoID, fechaInicial, fechaFinal);
                
                if (datosInforme.Count > 0)
                {
                    // datos counts employees with at least one vacation row.
                    datos++;
                    XmlNode nodoHistorialVacaciones = AñadeElemento("Vacaciones", string.Empty, nodoEmpleado);

                    foreach (EmpleadoVacacionRow vacacionEmpleado in datosInforme)
                    {
                        XmlNode nodoVacacionEmpleado = AñadeElemento("Vacacion", string.Empty, nodoHistorialVacaciones);
                        // Short date pattern ("d") of the current culture, with the time part
                        // dropped.
                        AñadeAtributo("Fecha", vacacionEmpleado.Fecha.Date.ToString("d"), nodoVacacionEmpleado);
                        // The weekday name comes from CurrentUICulture, unlike the attendance
                        // report, which uses CurrentCulture. It is padded with one space on each
                        // side.
                        AñadeAtributo("Día", string.Format(" {0} ", CultureInfo.CurrentUICulture.DateTimeFormat.GetDayName(vacacionEmpleado.Fecha.DayOfWeek)), nodoVacacionEmpleado);
                    }

                    XmlNode nodoTotalVentaEmpleado = AñadeElemento("TotalVacaciones", string.Empty, nodoEmpleado);
                    // The total is the number of rows returned for the employee.
                    AñadeAtributo("TotalVacation", string.Format("{0}", datosInforme.Count), nodoTotalVentaEmpleado);
                }
            }
        }

        /// <summary>
        /// Comparison report: the same cash figures are read for two date ranges and written side
        /// by side, with the difference and percentage change. Both ranges are passed to
        /// CreaParametros.
        /// </summary>
        private void LoadReportInformePrevisionesXML(DateTime fechaInicial, DateTime fechaFinal, DateTime fechaInicialDos, DateTime fechaFinalDos, ReportRunData data)
        {
            data.Data.CreateXmlDeclaration("1.0", "utf-8", null);
            data.Data.CreateNode(XmlNodeType.Document, "Informe", string.Empty);
            XmlNode xmlnodeDocumento = data.Data.CreateNode(XmlNodeType.Element, "Documento", string.Empty);
            data.Data.AppendChild(xmlnodeDocumento);

            XmlNode nodoCabecera = data.Data.CreateElement("Cabecera");
            this.CreaCabeceraEmpresa(nodoCabecera, "Informe Comparativa de ventas", Source.Security.Current.Nombre);
            xmlnodeDocumento.AppendChild(nodoCabecera);

            XmlNode nodoDatos = data.Data.CreateElement("Datos");
            this.CreaParametros(nodoDatos, fechaInicial, fechaFinal, fechaInicialDos, fechaFinalDos);

            // The comparison body follows the parameters inside Datos.
            this.CreaInformePrevisiones(nodoDatos, fechaInicial, fechaFinal, fechaInicialDos, fechaFinalDos);

            xmlnodeDocumento.AppendChild(nodoDatos);
        }

        /// <summary>
        /// Reads cash-box figures for two ranges and pairs them row by row into PrevCompareItem
        /// entries, with the first range as Original and the second as Prevision. Each pair is then
        /// written as a Nombre element.
        /// </summary>
        private void CreaInformePrevisiones(System.Xml.XmlNode nodoAbuelo, System.DateTime fechaInicial, System.DateTime fechaFinal, System.DateTime fechaInicialDos, System.DateTime fechaFinalDos)
        {
            // Both ranges query the cash box with CajaID 1, so only that box's figures are
            // compared.
            var previsionOriginal = Service.Venta.GetCajaInfo(new CajaRowKey() { CajaID = 1 }, fechaInicial, fechaFinal);
            var previsionNueva = Service.Venta.GetCajaInfo(new CajaRowKey() { CajaID = 1 }, fechaInicialDos, fechaFinalDos);

            System.Xml.XmlNode nodoComparar = AñadeElemento("CompararPrevisiones", string.Empty, nodoAbuelo);

            // Sums FondoCajaInicio over every historic row in the first range. For example, three
            // days opening with 100, 150 and 120 give 370.
            decimal totalCajaProrratedOriginal = default(decimal);
            foreach (CajaHistoricoRow it in Service.Venta.GetCajaHistoricoListByFecha(new CajaRowKey { CajaID = 1 }, fechaInicial, fechaFinal))
                totalCajaProrratedOriginal += it.FondoCajaInicio;

            // Same sum for the second range; an empty history leaves it at zero.
            decimal totalCajaProrratedNueva = default(decimal);
            foreach (CajaHistoricoRow it in Service.Venta.GetCajaHistoricoListByFecha(new CajaRowKey { CajaID = 1 }, fechaInicialDos, fechaFinalDos))
                totalCajaProrratedNueva += it.FondoCajaInicio;


            // Order of this list is the order of rows in the report. The first row adds the summed
            // opening funds to TotalCaja, so funds of 370 and a TotalCaja of 1000 give 1370. The
            // three percentage figures are cast to double before being stored.
            var list = (new List<PrevisionController.PrevCompareItem> {
                    new PrevisionController.PrevCompareItem {Nombre = TextResources.TotalCaja, Original= totalCajaProrratedOriginal + previsionOriginal.TotalCaja, Prevision=totalCajaProrratedNueva + previsionNueva.TotalCaja},
                    new PrevisionController.PrevCompareItem {Nombre = TextResources.FondoInicio, Original= totalCajaProrratedOriginal, Prevision=totalCajaProrratedNueva},
                    new PrevisionController.PrevCompareItem {Nombre = TextResources.Efectivo_Venta, Original= previsionOriginal.TotalEfectivo, Prevision=previsionNueva.TotalEfectivo},
                    new PrevisionController.PrevCompareItem {Nombre = TextResources.EntregaCuentaEfectivo, Original= previsionOriginal.TotalEntregaCuentaEfectivo, Prevision=previsionNueva.TotalEntregaCuentaEfectivo},
                    new PrevisionController.PrevCompareItem {Nombre = TextResources.MovCaja, Original= previsionOriginal.TotalIngresoRetiradaEfectivo, Prevision=previsionNueva.TotalIngresoRetiradaEfectivo},
                    new PrevisionController.PrevCompareItem {Nombre = TextResources.TotalVentas, Original= previsionOriginal.TotalVentas, Prevision=previsionNueva.TotalVentas},
                    new PrevisionController.PrevCompareItem {Nombre = TextResources.Efectivo, Original= previsionOriginal.TotalEfectivo, Prevision=previsionNueva.TotalEfectivo},
                    new PrevisionController.PrevCompareItem {Nombre = TextResources.EfectivoSegundaMoneda, Original= previsionOriginal.TotalEfectivoSegundaMoneda, Prevision=previsionNueva.TotalEfectivoSegundaMoneda},
                    new PrevisionController.PrevCompareItem {Nombre = TextResources.Invitaciones, Original= previsionOriginal.TotalInvitaciones, Prevision=previsionNueva.TotalInvitaciones},
                    new PrevisionController.PrevCompareItem {Nombre = TextResources.Puntos, Original= previsionOriginal.TotalPuntos, Prevision=previsionNueva.TotalPuntos},
                    new PrevisionController.PrevCompareItem {Nombre = TextResources.Tarjeta, Original= previsionOriginal.TotalTarjeta, Prevision=previsionNueva.TotalTarjeta},
                    new PrevisionController.PrevCompareItem {Nombre = TextResources.ACredito, Original= previsionOriginal.TotalSaldos, Prevision=previsionNueva.TotalSaldos},
                    new PrevisionController.PrevCompareItem {Nombre = "Otros", Original= previsionOriginal.TotalOtros, Prevision=previsionNueva.TotalOtros},
                    new PrevisionController.PrevCompareItem {Nombre = "Num. Operaciones", Original= previsionOriginal.NumTicket, Prevision=previsionNueva.NumTicket},
                    new PrevisionController.PrevCompareItem {Nombre = "Operación Media", Original= previsionOriginal.TicketMedio, Prevision=previsionNueva.TicketMedio},
                    new PrevisionController.PrevCompareItem {Nombre = "Num. Operaciones Canceladas", Original= previsionOriginal.NumTicketCancelados, Prevision=previsionNueva.NumTicketCancelados},

                    new PrevisionController.PrevCompareItem {Nombre = TextResources.VentasProductos, Original= previsionOriginal.TotalProductos, Prevision=previsionNueva.TotalProductos},
                    new PrevisionController.PrevCompareItem {Nombre = TextResources.VentasProductosPorcentaje, Original= (double)previsionOriginal.TotalProductosPorcentaje, Prevision=(double)previsionNueva.TotalProductosPorcentaje},
                    new PrevisionController.PrevCompareItem {Nombre = TextResources.VentasProductosPeluqueria, Original= previsionOriginal.TotalProductosPeluqueria, Prevision=previsionNueva.TotalProductosPeluqueria},
                    new PrevisionController.PrevCompareItem {Nombre = TextResources.VentasProductosEstetica, Original= previsionOriginal.TotalProductosEstetica, Prevision=previsionNueva.TotalProductosEstetica},

                    new PrevisionController.PrevCompareItem {Nombre = TextResources.VentasServicios, Original= previsionOriginal.TotalServicios, Prevision=previsionNueva.TotalServicios},
                    new PrevisionController.PrevCompareItem {Nombre = TextResources.VentasServiciosPorcentaje, Original= (double)previsionOriginal.TotalServiciosPorcentaje, Prevision=(double)previsionNueva.TotalServiciosPorcentaje},
                    new PrevisionController.PrevCompareItem {Nombre = TextResources.VentasServiciosPeluqueria, Original= previsionOriginal.TotalServiciosPeluqueria, Prevision=previsionNueva.TotalServiciosPeluqueria},
                    new PrevisionController.PrevCompareItem {Nombre = TextResources.VentasServiciosEstetica, Original= previsionOriginal.TotalServiciosEstetica, Prevision=previsionNueva.TotalServiciosEstetica},

                    new PrevisionController.PrevCompareItem {Nombre = TextResources.VentasBonos, Original= previsionOriginal.TotalBonos, Prevision=previsionNueva.TotalBonos},
                    new PrevisionController.PrevCompareItem {Nombre = TextResources.VentasBonosPorcentaje, Original= (double)previsionOriginal.TotalBonosPorcentaje, Prevision=(double)previsionNueva.TotalBonosPorcentaje},
                    new PrevisionController.PrevCompareItem {Nombre = TextResources.VentasBonosPeluqueria, Original= previsionOriginal.TotalBonosPeluqueria, Prevision=previsionNueva.TotalBonosPeluqueria},
                    new PrevisionController.PrevCompareItem {Nombre = TextResources.VentasBonosEstetica, Original= previsionOriginal.TotalBonosEstetica, Prevision=previsionNueva.TotalBonosEstetica}
                });
            // Each comparison item becomes a Nombre element appended to nodoAbuelo. The values
            // come from PrevCompareItem's formatted and change properties.
            foreach (var it in list)
            {
                System.Xml.XmlNode nodoPreComparar = AñadeElemento("Nombre", string.Empty, nodoAbuelo);
                AñadeAtributo("Nombre", $"{it.Nombre}", nodoPreComparar);
                AñadeAtributo("Original", $"{it.OriginalFormatted:0.00}", nodoPreComparar);
                AñadeAtributo("Prevision", $"{it.PrevisionFormatted:0.00}", nodoPreComparar);
                AñadeAtributo("Diferencia", $"{it.DiferenciaFormatted:0.00}", nodoPreComparar);
                // The % in the custom format multiplies the value by 100. A ratio of 0.125
                // therefore prints as "12.50 %".
                AñadeAtributo("PorCambio", $"{it.PorcCambio:0.00 %}", nodoPreComparar);
            }
        }

        /// <summary>
        /// Family sales report: a header from the HistorialVentasFamilias resource, the date
        /// parameters, and sales grouped by family for services, products and bonds.
        /// </summary>
        private void LoadReportHistorialVentasFamiliaXML(DateTime fechaInicial, DateTime fechaFinal, ReportRunData data)
        {
            data.Data.CreateXmlDeclaration("1.0", "utf-8", null);
            data.Data.CreateNode(XmlNodeType.Document, "Informe", string.Empty);
            var xmlnodeDocumento = data.Data.CreateNode(XmlNodeType.Element, "Documento", string.Empty);
            data.Data.AppendChild(xmlnodeDocumento);

            XmlNode nodoCabecera = data.Data.CreateElement("Cabecera");
            this.CreaCabeceraEmpresa(nodoCabecera, TextResources.HistorialVentasFamilias, Source.Security.Current.Nombre);
            xmlnodeDocumento.AppendChild(nodoCabecera);

            XmlNode nodoDatos = data.Data.CreateElement("Datos");
            this.CreaParametros(nodoDatos, fechaInicial, fechaFinal);
            this.CreaHistorialVentasPorFamilia(nodoDatos, fechaInicial, fechaFinal);
            xmlnodeDocumento.AppendChild(nodoDatos);
        }

        /// <summary>
        /// Emits three sections in turn, services, products and bonds, with the same pattern. Each
        /// family gets its name, quantity and amount, then its subfamilies if any. Quantities and
        /// amounts are summed per section into a totals node.
        /// </summary>
        private void CreaHistorialVentasPorFamilia(System.Xml.XmlNode nodoAbuelo, System.DateTime fechaInicial, System.DateTime fechaFinal)
        {
            System.Xml.XmlNode nodoHistorialVentas = AñadeElemento("HistorialVentasFamiliaServicios", string.Empty, nodoAbuelo);

            // Section totals for services, built only from the family rows and not from
            // subfamilies. Summing both would double count.
            int TotalServicesSoldQuantity = 0;
            decimal TotalServicesSoldAmount = 0;

            foreach (VentaFamilia vf in Service.InformesVentasProductoService.GetServicesSalesbyCategory(fechaInicial, fechaFinal))
            {
                System.Xml.XmlNode nodoVentaFamilia = AñadeElemento("Familia", string.Empty, nodoHistorialVentas);
                AñadeAtributo("NombreFamilia", string.Format("{0}", vf.Familia), nodoVentaFamilia);
                AñadeAtributo("CantidadFamilia", string.Format("{0}", vf.Cantidad), nodoVentaFamilia);
                AñadeAtributo("VentasFamilia", $"{vf.Ventas.ToString("c")}", nodoVentaFamilia);

                // For example, families with 3 units for 30 and 5 units for 50 give section totals
                // of 8 units and 80.
                TotalServicesSoldQuantity += vf.Cantidad;
                TotalServicesSoldAmount += vf.Ventas;

                // Subfamilies are looked up by the family's FamiliaId, one service call per
                // family.
                List<VentaFamilia> listSubCategoryProducts = Service.InformesVentasProductoService.GetServicesSalesbyClass(fechaInicial, fechaFinal, vf.FamiliaId);

                if (listSubCategoryProducts.Count > 0)
                {
                    // datos grows once per family that has subfamily rows. A family with sales but
                    // no subfamilies adds nothing here.
                    datos++;
                    System.Xml.XmlNode nodoVentaSubFamilias = AñadeElemento("SubFamilias", string.Empty, nodoVentaFamilia);
                    foreach (var it in listSubCategoryProducts)
                    {
                        System.Xml.XmlNode nodoVentaSubFamilia = AñadeElemento("SubFamilia", string.Empty, nodoVentaSubFamilias);
                        AñadeAtributo("NombreSubFamilia", it.Familia, nodoVentaSubFamilia);
                        AñadeAtributo("CantidadSubFamilia", it.Cantidad.ToString(), nodoVentaSubFamilia);
                        AñadeAtributo("VentasSubFamilia", it.Ventas.ToString("c"), nodoVentaSubFamilia);
                    }
                }
            }

            // TotalesServ is appended to nodoAbuelo as a sibling of
            // HistorialVentasFamiliaServicios, not inside it. Readers of the XML find totals
            // beside each section.
            System.Xml.XmlNode nodoTotalesServicios = AñadeElemento("TotalesServ", string.Empty, nodoAbuelo);
            System.Xml.XmlNode nodoTotalServicios = AñadeElemento("TotalServ", string.Empty, nodoTotalesServicios);
            AñadeAtributo("TotalCantidadServ", TotalServicesSoldQuantity.ToString(), nodoTotalServicios);
            AñadeAtributo("TotalServ", TotalServicesSoldAmount.ToString("c"), nodoTotalServicios);


            // Product totals start fresh; service figures are not carried over.
            int TotalProductsSoldQuantity = 0;
            decimal TotalProductsSoldAmount = 0;
            System.Xml.XmlNode nodoHistorialVentasProd = AñadeElemento("HistorialVentasFamiliaProductos", string.Empty, nodoAbuelo);
            foreach (VentaFamilia vf in Service.InformesVentasProductoService.GetProductsSalesbyCategory(fechaInicial, fechaFinal))
            {
                System.Xml.XmlNode nodoVentaFamilia = AñadeElemento("Familia", string.Empty, nodoHistorialVentasProd);
                AñadeAtributo("NombreFamilia", string.Format("{0}", vf.Familia), nodoVentaFamilia);
                AñadeAtributo("CantidadFamilia", string.Format("{0}", vf.Cantidad), nodoVentaFamilia);
                AñadeAtributo("VentasFamilia", $"{vf.Ventas.ToString("c")}", nodoVentaFamilia);

                TotalProductsSoldQuantity += vf.Cantidad;
                TotalProductsSoldAmount += vf.Ventas;

                // Subfamily rows for products, fetched per family as with services.
                var listSubCategoryProducts = Service.InformesVentasProductoService.GetProductsSalesbyClass(fechaInicial, fechaFinal, vf.FamiliaId);

                if (listSubCategoryProducts.Count > 0)
                {
                    // As with services, datos grows only for families that have subfamily rows.
                    datos++;
                    System.Xml.XmlNode nodoVentaSubFamilias = AñadeElemento("SubFamilias", string.Empty, nodoVentaFamilia);
                    foreach (var it in listSubCategoryProducts)
                    {
                        System.Xml.XmlNode nodoVentaSubFamilia = AñadeElemento("SubFamilia", string.Empty, nodoVentaSubFamilias);
                        AñadeAtributo("NombreSubFamilia", it.Familia, nodoVentaSubFamilia);
                        AñadeAtributo("CantidadSubFamilia", it.Cantidad.ToString(), nodoVentaSubFamilia);
                        AñadeAtributo("VentasSubFamilia", it.Ventas.ToString("c"), nodoVentaSubFamilia);
                    }
                }
            }

            // Product totals are written after the products section, again as a sibling node.
            System.Xml.XmlNode nodoTotalesProductos = AñadeElemento("TotalesProd", string.Empty, nodoAbuelo);
            System.Xml.XmlNode nodoTotalProductos = AñadeElemento("TotalProd", string.Empty, nodoTotalesProductos);
            AñadeAtributo("TotalCantidadProd", TotalProductsSoldQuantity.ToString(), nodoTotalProductos);
            AñadeAtributo("TotalProd", TotalProductsSoldAmount.ToString("c"), nodoTotalProductos);


            // Bond totals start fresh, and the section follows the same family/subfamily pattern.
            int TotalBondsSoldQuantity = 0;
            decimal TotalBondsSoldAmount = 0;
            System.Xml.XmlNode nodoHistorialVentasBonos = AñadeElemento("HistorialVentasFamiliaBonos", string.Empty, nodoAbuelo);
            foreach (VentaFamilia vf in Service.InformesVentasProductoService.GetBondsSalesbyCategory(fechaInicial, fechaFinal))
            {
                System.Xml.XmlNode nodoVentaFamilia = AñadeElemento("Familia", string.Empty, nodoHistorialVentasBonos);
                AñadeAtributo("NombreFamilia", string.Format("{0}", vf.Familia), nodoVentaFamilia);
                AñadeAtributo("CantidadFamilia", string.Format("{0}", vf.Cantidad), nodoVentaFamilia);
                AñadeAtributo("VentasFamilia", $"{vf.Ventas.ToString("c")}", nodoVentaFamilia);

                TotalBondsSoldQuantity += vf.Cantidad;
                TotalBondsSoldAmount += vf.Ventas;

                // Subfamily rows for bonds, fetched per family by FamiliaId.
                List<VentaFamilia> listSubCategoryProducts = Service.InformesVentasProductoService.GetBondsSalesbyClass(fechaInicial, fechaFinal, vf.FamiliaId);

                if (listSubCategoryProducts.Count > 0)
                {
                    // datos grows only for bond families that return subfamily rows.
                    datos++;
                    System.Xml.XmlNode nodoVentaSubFamilias = AñadeElemento("SubFamilias", string.Empty, nodoVentaFamilia);
                    foreach (var it in listSubCategoryProducts)
                    {
                        System.Xml.XmlNode nodoVentaSubFamilia = AñadeElemento("SubFamilia", string.Empty, nodoVentaSubFamilias);
                        AñadeAtributo("NombreSubFamilia", it.Familia, nodoVentaSubFamilia);
                        AñadeAtributo("CantidadSubFamilia", it.Cantidad.ToString(), nodoVentaSubFamilia);
                        AñadeAtributo("VentasSubFamilia", it.Ventas.ToString("c"), nodoVentaSubFamilia);
                    }
                }
            }

            // Bond totals close the report body, after the bonds section.
            System.Xml.XmlNode nodoTotalesBonos = AñadeElemento("TotalesBono", string.Empty, nodoAbuelo);
            System.Xml.XmlNode nodoTotalBonos = AñadeElemento("TotalBono", string.Empty, nodoTotalesBonos);
            AñadeAtributo("TotalCantidadBono", TotalBondsSoldQuantity.ToString(), nodoTotalBonos);
            AñadeAtributo("TotalBono", TotalBondsSoldAmount.ToString("c"), nodoTotalBonos);
        }
        #endregion
    }
}
