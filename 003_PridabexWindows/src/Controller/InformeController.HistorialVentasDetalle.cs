/*
 * Builds the sales-history sections of a report as XML, and the document shells for the employee
 * sales reports. Each Crea* method asks InformesVentasProductoService for the items in a date
 * range. If there are any, it appends a section element to the given parent and writes one child
 * per sale line, with the net base and the tax split out of the line total. The grouped variants
 * nest those children in Familia and SubFamilia elements, keyed on Categoria and Clase, and write
 * running totals on each SubFamilia. The two LoadReport methods put the Documento root, the
 * Cabecera header and the Datos body into the report's XmlDocument. They then pass the active
 * employees to the employee-history builders.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Xml;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Helpers;
using Pridabex.Windows.Localization;
using Pridabex.Windows.Source;

namespace Pridabex.Windows.Controller
{
    using Empleado = ixsaNex.Pridabex.Data.Entities.Empleado;

    internal partial class InformeController : BaseController
    {
        #region "Informes Detalle"

        /// <summary>
        /// Flat product history: every item becomes a ProductoH element directly under the
        /// HistorialVentasProductos element, in the order the service returns them.
        /// </summary>
        private void CreaHistorialVentasPorProductos(XmlNode nodoAbuelo, DateTime fechaInicial, DateTime fechaFinal)
        {
            // The date range is passed through unchanged; this method does not filter, sort or
            // validate the items.
            List<HistorialVentasItem> itemList = Service.InformesVentasProductoService.GetVentasProductos(fechaInicial, fechaFinal);

            // An empty result adds nothing to nodoAbuelo and leaves datos unchanged, so the
            // section is absent from the XML rather than present and empty.
            if (itemList.Count > 0)
            {
                // datos goes up once per section that produced rows, not once per item; every
                // Crea* method here follows the same rule.
                this.datos++;
                // The section element and the two chart elements below are all appended to
                // nodoAbuelo as siblings, in this order.
                XmlNode nodoNodo = AñadeElemento("HistorialVentasProductos", string.Empty, nodoAbuelo);
                XmlNode nodoGraficaProdCant = AñadeElemento("GraficaProdCant", string.Empty, nodoAbuelo);
                XmlNode nodoGraficaProdTotal = AñadeElemento("GraficaProdTotal", string.Empty, nodoAbuelo);

                foreach (HistorialVentasItem item in itemList)
                {
                    // Splits the tax-inclusive line total into a base rounded to cents:
                    // TotalLinea*10000/(100+rate) is rounded to a whole number with banker's
                    // rounding, then divided by 100. Example: 10.00 at 21 gives 100000/121 =
                    // 826.446…, which rounds to 826, so the base is 8.26; 12.10 at 21 gives
                    // exactly 1000, so the base is 10.00.
                    decimal @base = decimal.Round((item.TotalLinea * 100 * 100) / (100 + (decimal)item.PorcImpuesto), MidpointRounding.ToEven) / 100;
                    // The tax is taken as the remainder rather than computed on its own, so base
                    // plus tax always equals TotalLinea exactly (8.26 + 1.74 = 10.00).
                    decimal iva = item.TotalLinea - @base;

                    // The same twelve attributes are written in the same order by every method in
                    // this region, so report templates can read product, service and voucher rows
                    // alike.
                    XmlNode nodoProducto = AñadeElemento("ProductoH", string.Empty, nodoNodo);

                    // FechaHora and the numeric fields without a format use the current culture's
                    // default formatting, so the text depends on the machine's regional settings.
                    AñadeAtributo("FechaHora", item.FechaHora.ToString(), nodoProducto);
                    AñadeAtributo("Nombre", item.Nombre, nodoProducto);
                    AñadeAtributo("Cant", item.Cantidad.ToString(), nodoProducto);
                    // The "c" format applies the current culture's currency symbol and decimals;
                    // PVP, Total, TotalImp. and Base are stored as formatted text, not as raw
                    // numbers.
                    AñadeAtributo("PVP", item.Pvp.ToString("c"), nodoProducto);
                    AñadeAtributo("Total", item.TotalLinea.ToString("c"), nodoProducto);
                    AñadeAtributo("Impuesto", item.PorcImpuesto.ToString(), nodoProducto);
                    AñadeAtributo("TotalImp.", iva.ToString("c"), nodoProducto);
                    AñadeAtributo("Base", @base.ToString("c"), nodoProducto);
                    AñadeAtributo("Empleado", item.Empleado, nodoProducto);
                    AñadeAtributo("Linea", item.Departamento, nodoProducto);
                    AñadeAtributo("Familia", item.Categoria, nodoProducto);
                    AñadeAtributo("Subfamilia", item.Clase, nodoProducto);
                }
            }
        }

        /// <summary>
        /// Same rows as the flat product history, but grouped as
        /// HistorialVentasProductos/Familia/SubFamilia/ProductoH. The grouping works by detecting
        /// changes between consecutive items, so it depends on the service returning items sorted
        /// by Categoria and then Clase; a category that reappears later starts a new Familia
        /// element.
        /// </summary>
        private void CreaHistorialVentasPorProductosPorFamiliaYSubfamilia(XmlNode nodoAbuelo, DateTime fechaInicial, DateTime fechaFinal)
        {
            List<HistorialVentasItem> itemList = Service.InformesVentasProductoService.GetVentasProductosPorFamiliaYSubfamilia(fechaInicial, fechaFinal);

            if (itemList.Count > 0)
            {
                this.datos++;

                XmlNode nodoNodo = AñadeElemento("HistorialVentasProductos", string.Empty, nodoAbuelo);

                // Starting from an empty string means the first item whose Categoria is not empty
                // triggers the family-change branch.
                string familiaActual = "";
                string subfamiliaActual = "";


                // The totals start at zero and only ever have non-null decimals added to them, so
                // the (decimal) casts below never meet a null.
                decimal? totalGeneralPvp = 0;
                decimal? totalGeneralIva = 0;
                decimal? totalGeneralBase = 0;

                // These placeholder nodes exist before any item is read. When the first item's
                // Categoria differs from the empty start value, this unnamed SubFamilia receives
                // the zero totals and is kept in the output, and real groups start in new nodes.
                XmlNode nodoFamilia = AñadeElemento("Familia", string.Empty, nodoNodo);
                XmlNode nodoSubFamilia = AñadeElemento("SubFamilia", string.Empty, nodoFamilia);
                foreach (HistorialVentasItem item in itemList)
                {
                    // A family change closes the current subfamily: its totals are written and
                    // reset before new Familia and SubFamilia nodes are created for this item.
                    if (familiaActual != item.Categoria)
                    {
                        // Totals are written on the SubFamilia being left, never on the Familia,
                        // so each SubFamilia carries the sums of only its own rows.
                        AñadeAtributo("TotalPvP", ((decimal)totalGeneralPvp).ToString("c"), nodoSubFamilia);
                        totalGeneralPvp = 0;
                        AñadeAtributo("TotalIva", ((decimal)totalGeneralIva).ToString("c"), nodoSubFamilia);
                        totalGeneralIva = 0;
                        AñadeAtributo("TotalBase", ((decimal)totalGeneralBase).ToString("c"), nodoSubFamilia);
                        totalGeneralBase = 0;

                        // Switching the family also records the item's Clase as the current
                        // subfamily, so the subfamily check that follows does not fire a second
                        // time for the same item.
                        familiaActual = item.Categoria;
                        nodoFamilia = AñadeElemento("Familia", string.Empty, nodoNodo);
                        nodoSubFamilia = AñadeElemento("SubFamilia", string.Empty, nodoFamilia);
                        subfamiliaActual = item.Clase;

                        AñadeAtributo("FamiliaNombre", item.Categoria, nodoFamilia);
                        AñadeAtributo("SubFamiliaNombre", item.Clase, nodoSubFamilia);
                    }

                    // Within the same family, a new Clase closes the previous SubFamilia's totals
                    // and opens a sibling SubFamilia under the current Familia.
                    if (subfamiliaActual != item.Clase)
                    {
                        AñadeAtributo("TotalPvP", ((decimal)totalGeneralPvp).ToString("c"), nodoSubFamilia);
                        totalGeneralPvp = 0;
                        AñadeAtributo("TotalIva", ((decimal)totalGeneralIva).ToString("c"), nodoSubFamilia);
                        totalGeneralIva = 0;
                        AñadeAtributo("TotalBase", ((decimal)totalGeneralBase).ToString("c"), nodoSubFamilia);
                        totalGeneralBase = 0;

                        subfamiliaActual = item.Clase;
                        nodoSubFamilia = AñadeElemento("SubFamilia", string.Empty, nodoFamilia);

                        AñadeAtributo("SubFamiliaNombre", item.Clase, nodoSubFamilia);
                    }

                    // Same cent-rounded base and remainder tax as in the flat history.
                    decimal @base = decimal.Round((item.TotalLinea * 100 * 100) / (100 + (decimal)item.PorcImpuesto), MidpointRounding.ToEven) / 100;
                    decimal iva = item.TotalLinea - @base;

                    // Each row goes under whichever SubFamilia the two checks above left current.
                    XmlNode nodoProducto = AñadeElemento("ProductoH", string.Empty, nodoSubFamilia);

                    AñadeAtributo("FechaHora", item.FechaHora.ToString(), nodoProducto);
                    AñadeAtributo("Nombre", item.Nombre, nodoProducto);
                    AñadeAtributo("Cant", item.Cantidad.ToString(), nodoProducto);
                    AñadeAtributo("PVP", item.Pvp.ToString("c"), nodoProducto);
                    AñadeAtributo("Total", item.TotalLinea.ToString("c"), nodoProducto);
                    AñadeAtributo("Impuesto", item.PorcImpuesto.ToString(), nodoProducto);
                    AñadeAtributo("TotalImp.", iva.ToString("c"), nodoProducto);
                    AñadeAtributo("Base", @base.ToString("c"), nodoProducto);
                    AñadeAtributo("Empleado", item.Empleado, nodoProducto);
                    AñadeAtributo("Linea", item.Departamento, nodoProducto);
                    AñadeAtributo("Familia", item.Categoria, nodoProducto);
                    AñadeAtributo("Subfamilia", item.Clase, nodoProducto);

                    // TotalPvP accumulates the line totals (TotalLinea), not the unit PVP. Tax and
                    // base add the per-line rounded values, so TotalIva + TotalBase equals
                    // TotalPvP for each subfamily.
                    totalGeneralPvp += item.TotalLinea;
                    totalGeneralIva += iva;
                    totalGeneralBase += @base;
                }
                // The last subfamily has no following change to close it, so its totals are
                // written after the loop.
                AñadeAtributo("TotalPvP", ((decimal)totalGeneralPvp).ToString("c"), nodoSubFamilia);
                totalGeneralPvp = 0;
                AñadeAtributo("TotalIva", ((decimal)totalGeneralIva).ToString("c"), nodoSubFamilia);
                totalGeneralIva = 0;
                AñadeAtributo("TotalBase", ((decimal)totalGeneralBase).ToString("c"), nodoSubFamilia);
                totalGeneralBase = 0;
            }           
        }


        /// <summary>
        /// Flat service history: the same layout as the product version, but under a
        /// HistorialVentasServicios element with ServicioH rows.
        /// </summary>
        private void CreaHistorialVentasPorServicios(XmlNode nodoAbuelo, DateTime fechaInicial, DateTime fechaFinal)
        {
            List<HistorialVentasItem> itemList = Service.InformesVentasProductoService.GetVentasServicios(fechaInicial, fechaFinal);

            if (itemList.Count > 0)
            {
                this.datos++;
                XmlNode nodoNodo = AñadeElemento("HistorialVentasServicios", string.Empty, nodoAbuelo);
                // The chart elements keep the same GraficaProdCant and GraficaProdTotal names used
                // by the product and voucher sections.
                XmlNode nodoGraficaSerCant = AñadeElemento("GraficaProdCant", string.Empty, nodoAbuelo);
                XmlNode nodoGraficaSerTotal = AñadeElemento("GraficaProdTotal", string.Empty, nodoAbuelo);

                foreach (HistorialVentasItem item in itemList)
                {
                    decimal @base = decimal.Round((item.TotalLinea * 100 * 100) / (100 + (decimal)item.PorcImpuesto), MidpointRounding.ToEven) / 100;
                    decimal iva = item.TotalLinea - @base;

                    // The variable keeps the product name, but the element written here is
                    // ServicioH.
                    XmlNode nodoProducto = AñadeElemento("ServicioH", string.Empty, nodoNodo);

                    AñadeAtributo("FechaHora", item.FechaHora.ToString(), nodoProducto);
                    AñadeAtributo("Nombre", item.Nombre, nodoProducto);
                    AñadeAtributo("Cant", item.Cantidad.ToString(), nodoProducto);
                    AñadeAtributo("PVP", item.Pvp.ToString("c"), nodoProducto);
                    AñadeAtributo("Total", item.TotalLinea.ToString("c"), nodoProducto);
                    AñadeAtributo("Impuesto", item.PorcImpuesto.ToString(), nodoProducto);
                    AñadeAtributo("TotalImp.", iva.ToString("c"), nodoProducto);
                    AñadeAtributo("Base", @base.ToString("c"), nodoProducto);
                    AñadeAtributo("Empleado", item.Empleado, nodoProducto);
                    AñadeAtributo("Linea", item.Departamento, nodoProducto);
                    AñadeAtributo("Familia", item.Categoria, nodoProducto);
                    AñadeAtributo("Subfamilia", item.Clase, nodoProducto);

                }
            }
        }

        /// <summary>
        /// Grouped service history: the same change-detection grouping and subfamily totals as the
        /// product version, under HistorialVentasServicios and with ServicioH rows. Unlike the flat
        /// version, it appends no chart elements.
        /// </summary>
        private void CreaHistorialVentasPorServiciosPorFamiliaYSubfamilia(XmlNode nodoAbuelo, DateTime fechaInicial, DateTime fechaFinal)
        {
            List<HistorialVentasItem> itemList = Service.InformesVentasProductoService.GetVentasServiciosPorFamiliasYSubfamilias(fechaInicial, fechaFinal);

            if (itemList.Count > 0)
            {
                this.datos++;

                XmlNode nodoNodo = AñadeElemento("HistorialVentasServicios", string.Empty, nodoAbuelo);


                decimal? totalGeneralPvp = 0;
                decimal? totalGeneralIva = 0;
                decimal? totalGeneralBase = 0;
                string familiaActual = "";
                string subfamiliaActual = "";
                
                // Placeholder Familia/SubFamilia pair, which gets the zero totals if the first
                // item's Categoria is not empty.
                XmlNode nodoFamilia = AñadeElemento("Familia", string.Empty, nodoNodo);
                XmlNode nodoSubFamilia = AñadeElemento("SubFamilia", string.Empty, nodoFamilia);
                foreach (HistorialVentasItem item in itemList)
                {
                    // A new Categoria writes and resets the open subfamily's totals, then starts a
                    // new Familia with its first SubFamilia.
                    if (familiaActual != item.Categoria)
                    {
                        AñadeAtributo("TotalPvP", ((decimal)totalGeneralPvp).ToString("c"), nodoSubFamilia);
                        totalGeneralPvp = 0;
                        AñadeAtributo("TotalIva", ((decimal)totalGeneralIva).ToString("c"), nodoSubFamilia);
                        totalGeneralIva = 0;
                        AñadeAtributo("TotalBase", ((decimal)totalGeneralBase).ToString("c"), nodoSubFamilia);
                        totalGeneralBase = 0;

                        familiaActual = item.Categoria;
                        nodoFamilia = AñadeElemento("Familia", string.Empty, nodoNodo);
                        nodoSubFamilia = AñadeElemento("SubFamilia", string.Empty, nodoFamilia);
                        subfamiliaActual = item.Clase;

                       AñadeAtributo("FamiliaNombre", item.Categoria, nodoFamilia);
                        AñadeAtributo("SubFamiliaNombre", item.Clase, nodoSubFamilia);
                    }

                    // A new Clase within the same Categoria opens a sibling SubFamilia after
                    // writing the previous one's totals.
                    if (subfamiliaActual != item.Clase)
                    {
                        AñadeAtributo("TotalPvP", ((decimal)totalGeneralPvp).ToString("c"), nodoSubFamilia);
                        totalGeneralPvp = 0;
                        AñadeAtributo("TotalIva", ((decimal)totalGeneralIva).ToString("c"), nodoSubFamilia);
                        totalGeneralIva = 0;
                        AñadeAtributo("TotalBase", ((decimal)totalGeneralBase).ToString("c"), nodoSubFamilia);
                        totalGeneralBase = 0;

                        subfamiliaActual = item.Clase;
                        nodoSubFamilia = AñadeElemento("SubFamilia", string.Empty, nodoFamilia);

                        AñadeAtributo("SubFamiliaNombre", item.Clase, nodoSubFamilia);
                    }

                    // Cent-rounded base with banker's rounding; the tax is what remains of
                    // TotalLinea.
                    decimal @base = decimal.Round((item.TotalLinea * 100 * 100) / (100 + (decimal)item.PorcImpuesto), MidpointRounding.ToEven) / 100;
                    decimal iva = item.TotalLinea - @base;

                    XmlNode nodoProducto = AñadeElemento("ServicioH", string.Empty, nodoSubFamilia);

                    AñadeAtributo("FechaHora", item.FechaHora.ToString(), nodoProducto);
                    AñadeAtributo("Nombre", item.Nombre, nodoProducto);
                    AñadeAtributo("Cant", item.Cantidad.ToString(), nodoProducto);
                    AñadeAtributo("PVP", item.Pvp.ToString("c"), nodoProducto);
                    AñadeAtributo("Total", item.TotalLinea.ToString("c"), nodoProducto);
                    AñadeAtributo("Impuesto", item.PorcImpuesto.ToString(), nodoProducto);
                    AñadeAtributo("TotalImp.", iva.ToString("c"), nodoProducto);
                    AñadeAtributo("Base", @base.ToString("c"), nodoProducto);
                    AñadeAtributo("Empleado", item.Empleado, nodoProducto);
                    AñadeAtributo("Linea", item.Departamento, nodoProducto);
                    AñadeAtributo("Familia", item.Categoria, nodoProducto);
                    AñadeAtributo("Subfamilia", item.Clase, nodoProducto);

                    // These sums feed the TotalPvP, TotalIva and TotalBase attributes of the
                    // current SubFamilia.
                    totalGeneralPvp += item.TotalLinea;
                    totalGeneralIva += iva;
                    totalGeneralBase += @base;
                }
                // Closes the final subfamily, which no later change would otherwise reach.
                AñadeAtributo("TotalPvP", ((decimal)totalGeneralPvp).ToString("c"), nodoSubFamilia);
                totalGeneralPvp = 0;
                AñadeAtributo("TotalIva", ((decimal)totalGeneralIva).ToString("c"), nodoSubFamilia);
                totalGeneralIva = 0;
                AñadeAtributo("TotalBase", ((decimal)totalGeneralBase).ToString("c"), nodoSubFamilia);
                totalGeneralBase = 0;
            }
        }

        /// <summary>
        /// Flat voucher history: the same layout as the product version, under HistorialVentasBonos
        /// with one BonoH row per item.
        /// </summary>
        private void CreaHistorialVentasPorBonos(XmlNode nodoAbuelo, DateTime fechaInicial, DateTime fechaFinal)
        {
            List<HistorialVentasItem> itemList = Service.InformesVentasProductoService.GetVentasBonos(fechaInicial, fechaFinal);

            if (itemList.Count > 0)
            {
                this.datos++;
                XmlNode nodoNodo = AñadeElemento("HistorialVentasBonos", string.Empty, nodoAbuelo);
                // As in the other flat sections, the two chart elements are appended to nodoAbuelo
                // after the section element.
                XmlNode nodoGraficaBonCant = AñadeElemento("GraficaProdCant", string.Empty, nodoAbuelo);
                XmlNode nodoGraficaBonTotal = AñadeElemento("GraficaProdTotal", string.Empty, nodoAbuelo);

                foreach (HistorialVentasItem item in itemList)
                {
                    decimal @base = decimal.Round((item.TotalLinea * 100 * 100) / (100 + (decimal)item.PorcImpuesto), MidpointRounding.ToEven) / 100;
                    decimal iva = item.TotalLinea - @base;

                    XmlNode nodoProducto = AñadeElemento("BonoH", string.Empty, nodoNodo);

                    AñadeAtributo("FechaHora", item.FechaHora.ToString(), nodoProducto);
                    AñadeAtributo("Nombre", item.Nombre, nodoProducto);
                    AñadeAtributo("Cant", item.Cantidad.ToString(), nodoProducto);
                    AñadeAtributo("PVP", item.Pvp.ToString("c"), nodoProducto);
                    AñadeAtributo("Total", item.TotalLinea.ToString("c"), nodoProducto);
                    AñadeAtributo("Impuesto", item.PorcImpuesto.ToString(), nodoProducto);
                    AñadeAtributo("TotalImp.", iva.ToString("c"), nodoProducto);
                    AñadeAtributo("Base", @base.ToString("c"), nodoProducto);
                    AñadeAtributo("Empleado", item.Empleado, nodoProducto);
                    AñadeAtributo("Linea", item.Departamento, nodoProducto);
                    AñadeAtributo("Familia", item.Categoria, nodoProducto);
                    AñadeAtributo("Subfamilia", item.Clase, nodoProducto);

                }
            }
        }

        /// <summary>
        /// Grouped voucher history: the same Familia/SubFamilia grouping and subfamily totals as
        /// the product version, under HistorialVentasBonos with BonoH rows.
        /// </summary>
        private void CreaHistorialVentasPorBonosPorFamiliaYSubfamilia(XmlNode nodoAbuelo, DateTime fechaInicial, DateTime fechaFinal)
        {
            List<HistorialVentasItem> itemList = Service.InformesVentasProductoService.GetVentasBonosPorFamiliaYSubfamilia(fechaInicial, fechaFinal);

            if (itemList.Count > 0)
            {
                this.datos++;
                XmlNode nodoNodo = AñadeElemento("HistorialVentasBonos", string.Empty, nodoAbuelo);
                // This grouped variant is the one that also appends the two chart elements beside
                // its section, as the flat methods do.
                XmlNode nodoGraficaBonCant = AñadeElemento("GraficaProdCant", string.Empty, nodoAbuelo);
                XmlNode nodoGraficaBonTotal = AñadeElemento("GraficaProdTotal", string.Empty, nodoAbuelo);

                decimal? totalGeneralPvp = 0;
                decimal? totalGeneralIva = 0;
                decimal? totalGeneralBase = 0;
                string familiaActual = "";
                string subfamiliaActual = "";
                // Placeholder pair that stays in the output, holding zero totals, when the first
                // item's Categoria is not empty.
                XmlNode nodoFamilia = AñadeElemento("Familia", string.Empty, nodoNodo);
                XmlNode nodoSubFamilia = AñadeElemento("SubFamilia", string.Empty, nodoFamilia);

                foreach (HistorialVentasItem item in itemList)
                {
                    // A category change writes the open subfamily's totals, resets them and opens
                    // a fresh Familia and SubFamilia for this item.
                    if (familiaActual != item.Categoria)
                    {
                        AñadeAtributo("TotalPvP", ((decimal)totalGeneralPvp).ToString("c"), nodoSubFamilia);
                        totalGeneralPvp = 0;
                        AñadeAtributo("TotalIva", ((decimal)totalGeneralIva).ToString("c"), nodoSubFamilia);
                        totalGeneralIva = 0;
                        AñadeAtributo("TotalBase", ((decimal)totalGeneralBase).ToString("c"), nodoSubFamilia);
                        totalGeneralBase = 0;

                        familiaActual = item.Categoria;
                        nodoFamilia = AñadeElemento("Familia", string.Empty, nodoNodo);
                        nodoSubFamilia = AñadeElemento("SubFamilia", string.Empty, nodoFamilia);
                        subfamiliaActual = item.Clase;

                        AñadeAtributo("FamiliaNombre", item.Categoria, nodoFamilia);
                        AñadeAtributo("SubFamiliaNombre", item.Clase, nodoSubFamilia);
                    }

                    // A class change within the current category closes the previous SubFamilia
                    // and opens another under the same Familia.
                    if (subfamiliaActual != item.Clase)
                    {
                        AñadeAtributo("TotalPvP", ((decimal)totalGeneralPvp).ToString("c"), nodoSubFamilia);
                        totalGeneralPvp = 0;
                        AñadeAtributo("TotalIva", ((decimal)totalGeneralIva).ToString("c"), nodoSubFamilia);
                        totalGeneralIva = 0;
                        AñadeAtributo("TotalBase", ((decimal)totalGeneralBase).ToString("c"), nodoSubFamilia);
                        totalGeneralBase = 0;

                        subfamiliaActual = item.Clase;
                        nodoSubFamilia = AñadeElemento("SubFamilia", string.Empty, nodoFamilia);

                        AñadeAtributo("SubFamiliaNombre", item.Clase, nodoSubFamilia);
                    }

                    // Tax-inclusive total split into a base rounded to cents and the remainder as
                    // tax.
                    decimal @base = decimal.Round((item.TotalLinea * 100 * 100) / (100 + (decimal)item.PorcImpuesto), MidpointRounding.ToEven) / 100;
                    decimal iva = item.TotalLinea - @base;

                    XmlNode nodoProducto = AñadeElemento("BonoH", string.Empty, nodoSubFamilia);

                    AñadeAtributo("FechaHora", item.FechaHora.ToString(), nodoProducto);
                    AñadeAtributo("Nombre", item.Nombre, nodoProducto);
                    AñadeAtributo("Cant", item.Cantidad.ToString(), nodoProducto);
                    AñadeAtributo("PVP", item.Pvp.ToString("c"), nodoProducto);
                    AñadeAtributo("Total", item.TotalLinea.ToString("c"), nodoProducto);
                    AñadeAtributo("Impuesto", item.PorcImpuesto.ToString(), nodoProducto);
                    AñadeAtributo("TotalImp.", iva.ToString("c"), nodoProducto);
                    AñadeAtributo("Base", @base.ToString("c"), nodoProducto);
                    AñadeAtributo("Empleado", item.Empleado, nodoProducto);
                    AñadeAtributo("Linea", item.Departamento, nodoProducto);
                    AñadeAtributo("Familia", item.Categoria, nodoProducto);
                    AñadeAtributo("Subfamilia", item.Clase, nodoProducto);

                    // The running sums cover only the rows of the current SubFamilia; each close
                    // above resets them.
                    totalGeneralPvp += item.TotalLinea;
                    totalGeneralIva += iva;
                    totalGeneralBase += @base;
                }
                // Totals for the last SubFamilia are written here, once the loop has ended.
                AñadeAtributo("TotalPvP", ((decimal)totalGeneralPvp).ToString("c"), nodoSubFamilia);
                totalGeneralPvp = 0;
                AñadeAtributo("TotalIva", ((decimal)totalGeneralIva).ToString("c"), nodoSubFamilia);
                totalGeneralIva = 0;
                AñadeAtributo("TotalBase", ((decimal)totalGeneralBase).ToString("c"), nodoSubFamilia);
                totalGeneralBase = 0;
            }
        }

        #endregion

        #region "Informes Agrupado"

        #region "Informes Agrupado Ventas Empleados"

        /// <summary>
        /// Fills data.Data with a Documento root that holds a Cabecera followed by a Datos body.
        /// The body gets the parameters and then the per-employee history, limited to employees
        /// whose Activo flag is true.
        /// </summary>
        private void LoadReportHistorialVentasEmpleadoXML(DateTime fechaInicial, DateTime fechaFinal, ReportRunData data)
        {
            // Genero el primer nodo
            data.Data.CreateXmlDeclaration("1.0", "utf-8", null);
            data.Data.CreateNode(XmlNodeType.Document, "Informe", string.Empty);

            // Creo el segundo nodo, elemento, para que el XML sea válido
            // porque solamente puede haber un nodo raiz.
            XmlNode nodoElemento = data.Data.CreateNode(XmlNodeType.Element, "Documento", string.Empty);
            data.Data.AppendChild(nodoElemento);

            // Creo la cabecera
            XmlNode cabecera = data.Data.CreateElement("Cabecera");
            // The header gets the employee sales-history title and the Nombre of Security.Current.
            this.CreaCabeceraEmpresa(cabecera, Pridabex.Windows.Localization.TextResources.HistorialVentasEmpleados, Security.Current.Nombre);
            // The header is attached before the body, so Cabecera always comes before Datos under
            // Documento.
            nodoElemento.AppendChild(cabecera);

            // Creo el body
            XmlNode body = data.Data.CreateElement("Datos");

            // Creo los parametros
            this.CreaParametros(body, fechaInicial, fechaFinal);

            // Obtengo los empleados activos
            List<Empleado> empleados = Service.Centro.GetEmpleados().Where(e => e.Activo == true).ToList();

            // Obtengo el historial de ventas de los empleados
             CreaHistorialVentasPorEmpleado(body, fechaInicial, fechaFinal, empleados);

            // Uno el body al nodoElemento
            nodoElemento.AppendChild(body);

        }

        /// <summary>
        /// Same shell as the non-itemised employee report, with the same title and the same
        /// active-employee filter; only the builder that fills Datos differs.
        /// </summary>
        private void LoadReportHistorialVentasEmpleadosDesglosadoXML(DateTime fechaInicial, DateTime fechaFinal, ReportRunData data)
        {
            // Genero el primer nodo
            data.Data.CreateXmlDeclaration("1.0", "utf-8", null);
            data.Data.CreateNode(XmlNodeType.Document, "Informe", string.Empty);

            // Creo el segundo nodo, elemento, para que el XML sea válido
            // porque solamente puede haber un nodo raiz.
            XmlNode nodoElemento = data.Data.CreateNode(XmlNodeType.Element, "Documento", string.Empty);
            data.Data.AppendChild(nodoElemento);

            // Creo la cabecera
            XmlNode cabecera = data.Data.CreateElement("Cabecera");
            // The same title resource as the non-itemised report is used here.
            this.CreaCabeceraEmpresa(cabecera, Pridabex.Windows.Localization.TextResources.HistorialVentasEmpleados, Security.Current.Nombre);
            // Cabecera is appended before Datos is created, which keeps the header first in the
            // root.
            nodoElemento.AppendChild(cabecera);

            // Creo el body
            XmlNode body = data.Data.CreateElement("Datos");

            // Creo los parametros
            this.CreaParametros(body, fechaInicial, fechaFinal);

            // Obtengo los empleados activos
            List<Empleado> empleados = Service.Centro.GetEmpleados().Where(e => e.Activo == true).ToList();

            // Obtengo el historial de ventas desglosado de los empleados
            CreaHistorialVentasPorEmpleadoDesglosado(body, fechaInicial, fechaFinal, empleados);

            // Uno el body al nodoElemento
            nodoElemento.AppendChild(body);
        }

        #endregion

        #endregion
    }
}
