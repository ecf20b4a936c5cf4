/*
 * Builds the XML for an employee sales-history report. For each employee it fetches product,
 * service and voucher ("bono") sales in a date range and writes one element per sale line with
 * currency-formatted amounts. It then adds a subtotal per non-empty category and an overall total
 * block holding the employee's commissions and average commission percentage.
 * CreaHistorialVentasPorEmpleadoDesglosado repeats the same steps with per-line detail queries,
 * adding each line's date and time and, for bonos, a computed commission value.
 * LoadReportInformeEmpleadosXML creates the document root, header and parameters, then passes the
 * active employees to CreaInformePorEmpleado. Both creators also increment the shared datos
 * counter once per non-empty category.
 */
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Localization;
using Pridabex.Windows.Source;
using Pridabex.Windows.Source.Base;
using Pridabex.Windows.View;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Serialization;

namespace Pridabex.Windows.Controller
{
    using Empleado = ixsaNex.Pridabex.Data.Entities.Empleado;

    partial class InformeController : BaseController
    {
        #region Creadores de Informes                     
        /// <summary>
        /// Creates one HistorialVentasProductosEmpleado element under nodoAbuelo and appends one
        /// Empleado child per entry in empleados, in list order. Within each employee the order is
        /// fixed: Productos, Servicios and Bonos, each followed by its subtotal, then Totales.
        /// Categories with no rows are omitted entirely, but Totales is always written, so an
        /// employee with no sales still gets zero totals.
        /// </summary>
        private void CreaHistorialVentasPorEmpleado(XmlNode nodoAbuelo, DateTime fechaInicial, DateTime fechaFinal, List<Empleado> empleados)
        {
            // Multiplier that turns the commission-to-sales ratio into a percentage at the
            // PorcMedio step.
            const int BASE_DIVISION = 100;
            var documento = nodoAbuelo;
            var historialVentasProdEmpleado = AñadeElemento("HistorialVentasProductosEmpleado", string.Empty, documento);
            // Declared outside the loop but reset to 0 for every employee before use, so it only
            // ever holds the current employee's percentage.
            decimal? totalGlobalEmpleado = 0;

            foreach (var empleado in empleados)
            {
                // Per-employee accumulators start at 0 rather than null, so an empty category
                // contributes 0 to TotalBase and its .Value reads are safe. The IVA-named ones sum
                // TotalLinea, while the others sum Base.
                decimal? totalEmpleado = 0;
                decimal? totalBaseEmpleadoProd = 0;
                decimal? totalBaseEmpleadoServ = 0;
                decimal? totalBaseEmpleadoBonos = 0;
                decimal? totalBaseIVAEmpleadoProd = 0;
                decimal? totalBaseIVAEmpleadoServ = 0;
                decimal? totalBaseIVAEmpleadoBonos = 0;

                var empleadoNodo = AñadeElemento("Empleado", string.Empty, historialVentasProdEmpleado);
                AñadeAtributo("NombreEmpleado", $"{empleado.Nombre} {empleado.Apellidos}", empleadoNodo);

                // Product sale lines for this employee within fechaInicial..fechaFinal; the list
                // is only read for Count and iterated, so each row becomes one Producto element.
                var productos = Service.InformesVentasProductoService.GetVentasProductosPorEmpleado(empleado.EmpleadoID, fechaInicial, fechaFinal);

                if (productos.Count > 0)
                {
                    // datos counts non-empty categories across all employees, not employees or
                    // lines. For example, an employee with products and bonos but no services adds
                    // 2.
                    datos++;
                    var productosNodo = AñadeElemento("Productos", string.Empty, empleadoNodo);
                    foreach (var producto in productos)
                    {
                        var productoNodo = AñadeElemento("Producto", string.Empty, productosNodo);
                        AñadeAtributo("Nombre", producto.Nombre, productoNodo);
                        AñadeAtributo("Cant", producto.Cantidad.ToString(), productoNodo);
                        // The "c" format uses the current culture's currency symbol and decimals,
                        // so the XML holds display strings rather than raw numbers.
                        AñadeAtributo("PVP", producto.Pvp.ToString("c"), productoNodo);
                        AñadeAtributo("Total", producto.TotalLinea.ToString("c"), productoNodo);
                        AñadeAtributo("TotalImp.", producto.TotalImpuesto.ToString("c"), productoNodo);
                        // Base is nullable and read with .Value, so a line whose Base is null
                        // throws InvalidOperationException here before it reaches the totals.
                        AñadeAtributo("Base", producto.Base.Value.ToString("c"), productoNodo);
                        AñadeAtributo("Departamento", producto.Departamento, productoNodo);

                        // totalEmpleado collects TotalLinea from all three categories, so the
                        // final Total is products plus services plus bonos, e.g. 120 + 80 + 50 =
                        // 250.
                        totalBaseIVAEmpleadoProd += producto.TotalLinea;
                        totalBaseEmpleadoProd += producto.Base;
                        totalEmpleado = totalEmpleado + producto.TotalLinea;
                    }
                    // The subtotal block is written only inside the non-empty branch, directly
                    // after the Productos element.
                    var totalesProductos = AñadeElemento("TotalesProd", string.Empty, empleadoNodo);
                    var totalesTotalProductos = AñadeElemento("TotalProd", string.Empty, totalesProductos);
                    AñadeAtributo("TotalProd", totalBaseIVAEmpleadoProd.Value.ToString("c"), totalesTotalProductos);
                    AñadeAtributo("TotalBaseProd", totalBaseEmpleadoProd.Value.ToString("c"), totalesTotalProductos);
                }
                var servicios = Service.InformesVentasProductoService.GetVentasServiciosPorEmpleado(empleado.EmpleadoID, fechaInicial, fechaFinal);
                if (servicios.Count > 0)
                {
                    datos++;
                    var serviciosNodo = AñadeElemento("Servicios", string.Empty, empleadoNodo);
                    foreach (var servicio in servicios)
                    {
                        var servicioNodo = AñadeElemento("Servicio", string.Empty, serviciosNodo);
                        AñadeAtributo("Nombre", servicio.Nombre, servicioNodo);
                        AñadeAtributo("Cant", servicio.Cantidad.ToString(), servicioNodo);
                        AñadeAtributo("PVP", servicio.Pvp.ToString("c"), servicioNodo);
                        AñadeAtributo("Total", servicio.TotalLinea.ToString("c"), servicioNodo);
                        AñadeAtributo("TotalImp.", servicio.TotalImpuesto.ToString("c"), servicioNodo);
                        AñadeAtributo("Base", servicio.Base.Value.ToString("c"), servicioNodo);
                        AñadeAtributo("Departamento", servicio.Departamento, servicioNodo);

                        totalBaseIVAEmpleadoServ += servicio.TotalLinea;
                        totalBaseEmpleadoServ += servicio.Base;
                        totalEmpleado += servicio.TotalLinea;
                    }
                    var totalesServicios = AñadeElemento("TotalesServ", string.Empty, empleadoNodo);
                    var totalesTotalServicios = AñadeElemento("TotalServ", string.Empty, totalesServicios);
                    AñadeAtributo("TotalServ", totalBaseIVAEmpleadoServ.Value.ToString("c"), totalesTotalServicios);
                    AñadeAtributo("TotalBaseServ", totalBaseEmpleadoServ.Value.ToString("c"), totalesTotalServicios);
                }
                // Same pattern as products and services, using the voucher-sales query for this
                // employee and range.
                var bonos = Service.InformesVentasProductoService.GetVentasBonosPorEmpleados(empleado.EmpleadoID, fechaInicial, fechaFinal);
                if (bonos.Count > 0)
                {
                    datos++;
                    var bonosNodo = AñadeElemento("Bonos", string.Empty, empleadoNodo);
                    foreach (var bono in bonos)
                    {
                        var BonoNodo = AñadeElemento("Bono", string.Empty, bonosNodo);
                        AñadeAtributo("Nombre", bono.Nombre, BonoNodo);
                        AñadeAtributo("Cant", bono.Cantidad.ToString(), BonoNodo);
                        AñadeAtributo("PVP", bono.Pvp.ToString("c"), BonoNodo);
                        AñadeAtributo("Total", bono.TotalLinea.ToString("c"), BonoNodo);
                        AñadeAtributo("TotalImp.", bono.TotalImpuesto.ToString("c"), BonoNodo);
                        AñadeAtributo("Base", bono.Base.Value.ToString("c"), BonoNodo);
                        AñadeAtributo("Departamento", bono.Departamento, BonoNodo);

                        totalBaseIVAEmpleadoBonos += bono.TotalLinea;
                        totalBaseEmpleadoBonos += bono.Base;
                        totalEmpleado += bono.TotalLinea;
                    }
                    var totalesBono = AñadeElemento("TotalesBono", string.Empty, empleadoNodo);
                    var totalesTotalBono = AñadeElemento("TotalBono", string.Empty, totalesBono);
                    AñadeAtributo("TotalBono", totalBaseIVAEmpleadoBonos.Value.ToString("c"), totalesTotalBono);
                    AñadeAtributo("TotalBaseBono", totalBaseEmpleadoBonos.Value.ToString("c"), totalesTotalBono);
                }
                // Written unconditionally, after all category blocks, so it is always the last
                // child of each Empleado element.
                var totales = AñadeElemento("Totales", string.Empty, empleadoNodo);
                var totalesTotal = AñadeElemento("Total", string.Empty, totales);
                AñadeAtributo("Total", totalEmpleado.Value.ToString("c"), totalesTotal);
                // Sums the three base accumulators; each starts at 0, so missing categories add
                // nothing instead of making the sum null.
                AñadeAtributo("TotalBase", (totalBaseEmpleadoProd + totalBaseEmpleadoServ + totalBaseEmpleadoBonos).Value.ToString("c"), totalesTotal);
                // Commissions come from their own service query for the same employee and range,
                // not from the sale lines summed above.
                var comisiones = Service.InformesVentasProductoService.GetComisionesPorEmpleados(empleado.EmpleadoID, fechaInicial, fechaFinal);

                // A null result is normalised to 0, so Comisiones always prints a currency value
                // and the checks below can read .Value.
                if (comisiones == null)
                {
                    comisiones = 0;
                }

                AñadeAtributo("Comisiones", comisiones.Value.ToString("c"), totalesTotal);
                totalGlobalEmpleado = 0;

                // A percentage is computed only when there is a positive commission and non-zero
                // sales, which avoids a DivideByZeroException. Otherwise PorcMedio stays 0.
                if (comisiones.HasValue == true && comisiones.Value > 0)
                {
                    if (totalEmpleado != 0)
                    {
                        // Commission as a percentage of the tax-included total. For example,
                        // comisiones 10 and totalEmpleado 300 give 10 * 100 / 300 = 3.333…, shown
                        // as 3.33.
                        totalGlobalEmpleado = comisiones * BASE_DIVISION / totalEmpleado;
                    }
                }

                // Rounded to two decimals with banker's rounding, so a midpoint such as 2.345
                // becomes 2.34. The number is written with current-culture formatting, followed by
                // " %".
                AñadeAtributo("PorcMedio", $"{Decimal.Round(totalGlobalEmpleado.Value, 2, MidpointRounding.ToEven)} %", totalesTotal);
            }
        }

        /// <summary>
        /// Detailed variant of CreaHistorialVentasPorEmpleado with the same structure, subtotals
        /// and commission percentage. It calls the Desglosado service queries, which return
        /// individual dated lines, adds a Fecha attribute to every line and adds a COM attribute on
        /// each bono.
        /// </summary>
        private void CreaHistorialVentasPorEmpleadoDesglosado(XmlNode nodoAbuelo, DateTime fechaInicial, DateTime fechaFinal, List<Empleado> empleados)
        {
            const int BASE_DIVISION = 100;
            var documento = nodoAbuelo;
            var historialVentasProdEmpleado = AñadeElemento("HistorialVentasProductosEmpleado", string.Empty, documento);
            decimal? totalGlobalEmpleado = 0;
            // Holds only the current bono's computed commission; it is overwritten on every
            // iteration and never summed.
            decimal? Com = 0;

            foreach (var empleado in empleados)
            {
                decimal? totalEmpleado = 0;
                decimal? totalBaseEmpleadoProd = 0;
                decimal? totalBaseEmpleadoServ = 0;
                decimal? totalBaseEmpleadoBonos = 0;
                decimal? totalBaseIVAEmpleadoProd = 0;
                decimal? totalBaseIVAEmpleadoServ = 0;
                decimal? totalBaseIVAEmpleadoBonos = 0;

                var empleadoNodo = AñadeElemento("Empleado", string.Empty, historialVentasProdEmpleado);
                AñadeAtributo("NombreEmpleado", $"{empleado.Nombre} {empleado.Apellidos}", empleadoNodo);

                var productos = Service.InformesVentasProductoService.GetVentasProductosPorEmpleadoDesglosado(empleado.EmpleadoID, fechaInicial, fechaFinal);

                if (productos.Count > 0)
                {
                    datos++;
                    var productosNodo = AñadeElemento("Productos", string.Empty, empleadoNodo);
                    foreach (var producto in productos)
                    {
                        var productoNodo = AñadeElemento("Producto", string.Empty, productosNodo);
                        // Short date and short time are joined with a space, both in
                        // current-culture format, so the layout follows the machine's regional
                        // settings.
                        AñadeAtributo("Fecha", producto.FechaHora.ToShortDateString() + " " + producto.FechaHora.ToShortTimeString(), productoNodo);
                        AñadeAtributo("Nombre", producto.Nombre, productoNodo);
                        AñadeAtributo("Cant", producto.Cantidad.ToString(), productoNodo);
                        AñadeAtributo("PVP", producto.Pvp.ToString("c"), productoNodo);
                        AñadeAtributo("Total", producto.TotalLinea.ToString("c"), productoNodo);
                        AñadeAtributo("TotalImp.", producto.TotalImpuesto.ToString("c"), productoNodo);
                        AñadeAtributo("Base", producto.Base.Value.ToString("c"), productoNodo);
                        AñadeAtributo("Departamento", producto.Departamento, productoNodo);

                        totalBaseIVAEmpleadoProd += producto.TotalLinea;
                        totalBaseEmpleadoProd += producto.Base;
                        totalEmpleado = totalEmpleado + producto.TotalLinea;
                    }
                    var totalesProductos = AñadeElemento("TotalesProd", string.Empty, empleadoNodo);
                    var totalesTotalProductos = AñadeElemento("TotalProd", string.Empty, totalesProductos);
                    AñadeAtributo("TotalProd", totalBaseIVAEmpleadoProd.Value.ToString("c"), totalesTotalProductos);
                    AñadeAtributo("TotalBaseProd", totalBaseEmpleadoProd.Value.ToString("c"), totalesTotalProductos);
                }
                var servicios = Service.InformesVentasProductoService.GetVentasServiciosPorEmpleadoDesglosado(empleado.EmpleadoID, fechaInicial, fechaFinal);
                if (servicios.Count > 0)
                {
                    datos++;
                    var serviciosNodo = AñadeElemento("Servicios", string.Empty, empleadoNodo);
                    foreach (var servicio in servicios)
                    {
                        var servicioNodo = AñadeElemento("Servicio", string.Empty, serviciosNodo);
                        AñadeAtributo("Fecha", servicio.FechaHora.ToShortDateString() + " " + servicio.FechaHora.ToShortTimeString(), servicioNodo);
                        AñadeAtributo("Nombre", servicio.Nombre, servicioNodo);
                        AñadeAtributo("Cant", servicio.Cantidad.ToString(), servicioNodo);
                        AñadeAtributo("PVP", servicio.Pvp.ToString("c"), servicioNodo);
                        AñadeAtributo("Total", servicio.TotalLinea.ToString("c"), servicioNodo);
                        AñadeAtributo("TotalImp.", servicio.TotalImpuesto.ToString("c"), servicioNodo);
                        AñadeAtributo("Base", servicio.Base.Value.ToString("c"), servicioNodo);
                        AñadeAtributo("Departamento", servicio.Departamento, servicioNodo);

                        totalBaseIVAEmpleadoServ += servicio.TotalLinea;
                        totalBaseEmpleadoServ += servicio.Base;
                        totalEmpleado += servicio.TotalLinea;
                    }
                    var totalesServicios = AñadeElemento("TotalesServ", string.Empty, empleadoNodo);
                    var totalesTotalServicios = AñadeElemento("TotalServ", string.Empty, totalesServicios);
                    AñadeAtributo("TotalServ", totalBaseIVAEmpleadoServ.Value.ToString("c"), totalesTotalServicios);
                    AñadeAtributo("TotalBaseServ", totalBaseEmpleadoServ.Value.ToString("c"), totalesTotalServicios);
                }
                var bonos = Service.InformesVentasProductoService.GetVentasBonosPorEmpleadosDesglosado(empleado.EmpleadoID, fechaInicial, fechaFinal);
                if (bonos.Count > 0)
                {
                    datos++;
                    var bonosNodo = AñadeElemento("Bonos", string.Empty, empleadoNodo);
                    foreach (var bono in bonos)
                    {
                        Com = 0;
                        // The bono's PorcComision is converted to decimal and multiplied by its
                        // Base, e.g. 10 × 50 = 500. The assignment of 0 above is overwritten
                        // immediately.
                        Com = Convert.ToDecimal(bono.PorcComision) * bono.Base;
                        var BonoNodo = AñadeElemento("Bono", string.Empty, bonosNodo);
                        AñadeAtributo("Fecha", bono.FechaHora.ToShortDateString() + " " + bono.FechaHora.ToShortTimeString(), BonoNodo);
                        AñadeAtributo("Nombre", bono.Nombre, BonoNodo);
                        AñadeAtributo("Cant", bono.Cantidad.ToString(), BonoNodo);
                        // Written with a plain ToString() rather than "c", so COM appears as a
                        // bare number while the other amounts carry currency formatting.
                        AñadeAtributo("COM", Com.ToString(), BonoNodo);
                        AñadeAtributo("PVP", bono.Pvp.ToString("c"), BonoNodo);
                        AñadeAtributo("Total", bono.TotalLinea.ToString("c"), BonoNodo);
                        AñadeAtributo("TotalImp.", bono.TotalImpuesto.ToString("c"), BonoNodo);
                        AñadeAtributo("Base", bono.Base.Value.ToString("c"), BonoNodo);
                        AñadeAtributo("Departamento", bono.Departamento, BonoNodo);

                        totalBaseIVAEmpleadoBonos += bono.TotalLinea;
                        totalBaseEmpleadoBonos += bono.Base;
                        totalEmpleado += bono.TotalLinea;
                    }
                    var totalesBono = AñadeElemento("TotalesBono", string.Empty, empleadoNodo);
                    var totalesTotalBono = AñadeElemento("TotalBono", string.Empty, totalesBono);
                    AñadeAtributo("TotalBono", totalBaseIVAEmpleadoBonos.Value.ToString("c"), totalesTotalBono);
                    AñadeAtributo("TotalBaseBono", totalBaseEmpleadoBonos.Value.ToString("c"), totalesTotalBono);
                }

                var totales = AñadeElemento("Totales", string.Empty, empleadoNodo);
                var totalesTotal = AñadeElemento("Total", string.Empty, totales);
                AñadeAtributo("Total", totalEmpleado.Value.ToString("c"), totalesTotal);
                AñadeAtributo("TotalBase", (totalBaseEmpleadoProd + totalBaseEmpleadoServ + totalBaseEmpleadoBonos).Value.ToString("c"), totalesTotal);
                // The Comisiones total comes from the same query as in the summary variant and is
                // independent of the per-bono COM values written above.
                var comisiones = Service.InformesVentasProductoService.GetComisionesPorEmpleados(empleado.EmpleadoID, fechaInicial, fechaFinal);

                if (comisiones == null)
                {
                    comisiones = 0;
                }

                AñadeAtributo("Comisiones", comisiones.Value.ToString("c"), totalesTotal);
                totalGlobalEmpleado = 0;

                if (comisiones.HasValue == true && comisiones.Value > 0)
                {
                    if (totalEmpleado != 0)
                    {
                        totalGlobalEmpleado = comisiones * BASE_DIVISION / totalEmpleado;
                    }
                }

                // Same two-decimal banker's rounding and " %" suffix as the summary report, so
                // both variants print PorcMedio identically.
                AñadeAtributo("PorcMedio", $"{Decimal.Round(totalGlobalEmpleado.Value, 2, MidpointRounding.ToEven)} %", totalesTotal);
            }
        }

        #endregion        

        /// <summary>
        /// Fills data.Data with a Documento element containing Cabecera and then Datos. Datos holds
        /// the report parameters and the per-employee content for active employees only.
        /// </summary>
        private void LoadReportInformeEmpleadosXML(DateTime fechaInicial, DateTime fechaFinal, ReportRunData data)
        {
            data.Data.CreateXmlDeclaration("1.0", "utf-8", null);
            data.Data.CreateNode(XmlNodeType.Document, "Informe", string.Empty);
            var documento = data.Data.CreateNode(XmlNodeType.Element, "Documento", string.Empty);
            // Documento is appended directly to the XmlDocument, making it the document element
            // that Cabecera and Datos hang from.
            data.Data.AppendChild(documento);

            var cab = data.Data.CreateElement("Cabecera");

            // The header is filled with the company data, the localized report title and the
            // current user's name before being attached to Documento.
            CreaCabeceraEmpresa(cab, TextResources.InformeEmpleados, Security.Current.Nombre);

            documento.AppendChild(cab);

            // This local datos is an XmlElement and, inside this method, hides the datos counter
            // used by the report creators.
            var datos = data.Data.CreateElement("Datos");
            CreaParametros(datos, fechaInicial, fechaFinal);

            // Only employees whose Activo is true are included; inactive ones get no Empleado
            // element at all.
            var empleados = Service.Centro.GetEmpleados().Where(e => e.Activo == true).ToList();
            CreaInformePorEmpleado(datos, fechaInicial, fechaFinal, empleados);
            // Datos is appended after Cabecera, so the parameters and employee data follow the
            // header in the output.
            documento.AppendChild(datos);
        }
    }
}
