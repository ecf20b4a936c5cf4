/*
 * Builds the XML content behind the sales-history and sales-statistics reports for a date range.
 * Each section covers products, services, bonos or customer statistics, and holds one element per
 * row of data plus the point lists of two charts. Each LoadReport method appends a Documento
 * element to the caller's XmlDocument, fills a Cabecera element, then fills a Datos element by
 * calling the section builders in a fixed order, so that order is the order of the sections in the
 * output. A section builder whose query returns rows increments the shared datos counter. One
 * whose query returns no rows adds nothing. In the charts, the next drawing call is chosen by
 * which edge of the rectangle from (10, 10) to (260, 110) the current point lies on; the point
 * coordinates and step value are passed by ref, so they carry over from one segment to the next.
 */
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Localization;
using System;
using System.Collections.Generic;
using System.Xml;
using static Pridabex.Windows.Controller.InformeController;

namespace Pridabex.Windows.Controller
{
    internal partial class InformeController
    {
        /// <summary>
        /// Writes the product part of a report under nodoAbuelo: a list of product rows, a totals
        /// element, and two charts, one by quantity sold and one by sales amount. One chart segment
        /// per product is built from the current point of each chart, and these points move as rows
        /// are processed, so row order decides where each slice falls.
        /// </summary>
        private void CreaVentasPorProductos(XmlNode nodoAbuelo, DateTime fechaInicial, DateTime fechaFinal)
        {
            // Everything below depends on this list. An empty list means the method adds no
            // elements and leaves datos unchanged.
            var ventas = Service.VentaHistory.GetVentasProductos(fechaInicial, fechaFinal);

            if (ventas.Count > 0)
            {
                // Counts this section as having produced data. The counter is shared by every
                // section builder of the controller.
                datos++;
                // The four containers are appended as siblings of each other under nodoAbuelo, in
                // this order, before any row is written. Rows and segments are then added into
                // them.
                var nodoVentasProductos = AñadeElemento("VentasProductos", string.Empty, nodoAbuelo);
                var nodoTotales = AñadeElemento("TotalesProductos", string.Empty, nodoAbuelo);
                var nodoGraficoCant = AñadeElemento("GraficaProdCant", string.Empty, nodoAbuelo);
                var nodoGraficoTotal = AñadeElemento("GraficaProdTotal", string.Empty, nodoAbuelo);

                // Fifteen colors. A row, its quantity segment and its total segment all use the
                // same entry, so the list and both charts can be matched by color.
                var colores = new List<System.Drawing.Color>() { System.Drawing.Color.Red, System.Drawing.Color.Blue, System.Drawing.Color.Gold, System.Drawing.Color.Green, System.Drawing.Color.Lavender, System.Drawing.Color.Brown, System.Drawing.Color.Beige, System.Drawing.Color.Coral, System.Drawing.Color.Khaki, System.Drawing.Color.Navy, System.Drawing.Color.Orange, System.Drawing.Color.PeachPuff, System.Drawing.Color.Purple, System.Drawing.Color.Teal, System.Drawing.Color.Violet };
                // x and y track the quantity chart, while x2 and y2 track the totals chart. Both
                // start at (135, 10), which is the midpoint of the top edge between x 10 and x
                // 260.
                var x = 135d;
                var x2 = 135d;
                var y = 10d;
                var y2 = 10d;
                // The step value for each chart is passed by ref to the Pinta methods, so any
                // change made during one row is seen by the next row of the same chart. The
                // quantity chart uses aumentoVertical and the totals chart uses aumentoHorizontal.
                var aumentoHorizontal = 12.5d;
                var aumentoVertical = 12.5d;
                var numcolor = 0;
                // Both running sums start at 0, so they stay non-null while rows are added.
                decimal? totalImporte = 0, beneficio = 0;
                foreach (var v in ventas)
                {
                    // Looks up the catalog once per sold row, only to read its DepartamentoID.
                    var producto = Service.Catalogo.GetProducto(new ProductoRowKey() { ProductoID = v.ProductoID });

                    var departamento = sistemaDepartamento(producto.DepartamentoID);

                    // The index wraps before it is used. For example, with 17 rows, rows 1 to 15
                    // get Red to Violet. On row 16 numcolor is 15, which equals Count, so it
                    // resets to Red, and row 17 gets Blue.
                    if (numcolor == colores.Count)
                        numcolor = 0;

                    var nodoVentaProducto = AñadeElemento("Producto", string.Empty, nodoVentasProductos);
                    // The ID is written with two trailing spaces appended.
                    AñadeAtributo("ProductoID", $"{v.ProductoID}  ", nodoVentaProducto);
                    AñadeAtributo("Nombre", v.Nombre, nodoVentaProducto);
                    AñadeAtributo("Cant", (v.CantidadVendida).ToString(), nodoVentaProducto);
                    // PorcCantidadVendida is a fraction. The "p" format multiplies by 100, so 0.25
                    // is shown as a percentage of 25 in the current culture. Calling .Value on a
                    // null value throws InvalidOperationException, and that stops the report.
                    AñadeAtributo("PorcCant", v.PorcCantidadVendida.Value.ToString("p"), nodoVentaProducto);
                    AñadeAtributo("Coste", v.Coste.Value.ToString("c"), nodoVentaProducto);
                    AñadeAtributo("PVP", v.Pvp.ToString("c"), nodoVentaProducto);
                    AñadeAtributo("Departamento", departamento, nodoVentaProducto);
                    AñadeAtributo("Total", v.TotalVentas.Value.ToString("c"), nodoVentaProducto);
                    // Adds up the same TotalVentas values shown per row, for the TotalesProductos
                    // element.
                    totalImporte += v.TotalVentas.Value;
                    AñadeAtributo("Beneficio", v.Beneficio.Value.ToString("c"), nodoVentaProducto);
                    beneficio += v.Beneficio.Value;
                    AñadeAtributo("PorcTotal", v.PorcTotalVentas.Value.ToString("p"), nodoVentaProducto);
                    // The color name, for example "Red", lets the report match the row to its
                    // chart segments.
                    AñadeAtributo("Color", colores[numcolor].Name, nodoVentaProducto);

                    // Every row gets its own Segmento, whose first Punto is the point where the
                    // previous row's segment left the chart.
                    var segmentoCant = AñadeElemento("Segmento", string.Empty, nodoGraficoCant);
                    AñadeAtributo("Color", colores[numcolor].Name, segmentoCant);
                    var puntosCant = AñadeElemento("Puntos", string.Empty, segmentoCant);
                    // ToString uses the current culture, so in a comma-decimal culture 147.5
                    // prints as "147,5". Each number is converted to "147.5" before the two are
                    // joined with ", ". Replacing commas after joining would also alter the
                    // separator between x and y.
                    AñadeElemento("Punto", $"{x.ToString().Replace(",", ".")}, {y.ToString().Replace(",", ".")}", puntosCant);

                    // Chooses the drawing call from the edge the point is on. From (135, 10) the
                    // top-edge branch runs, and because x >= 135 it calls PintaPrimerCuadrante.
                    // From (60, 10) it calls PintaQuintoCuadrante. (260, 10) fails x < 260, so it
                    // falls through to the right-edge branch. The tests use exact equality, so a
                    // point that is on none of these edges matches no branch, and the segment
                    // keeps only its first Punto.
                    if (y == 10 && x < 260d)
                    {
                        // The top edge is split at x 135. Its right half and its left half are
                        // drawn by different methods.
                        if (x >= 135d)
                            PintaPrimerCuadrante(ref x, ref y, ref aumentoVertical, v.PorcCantidadVendida.Value * 100, ref puntosCant);
                        else
                            PintaQuintoCuadrante(ref x, ref y, ref aumentoVertical, v.PorcCantidadVendida.Value * 100, ref puntosCant);
                    }
                    else if (x == 260 && y < 110)
                    {
                        // Right edge: x is 260 and y is below 110, for example (260, 40).
                        PintaSegundoCuadrante(ref x, ref y, ref aumentoVertical, v.PorcCantidadVendida.Value * 100, ref puntosCant);
                    }
                    else if (y == 110 && x > 10)
                    {
                        // Bottom edge: y is 110 and x is above 10. (10, 110) fails x > 10 and
                        // reaches the next test.
                        PintaTercerCuadrante(ref x, ref y, ref aumentoVertical, v.PorcCantidadVendida.Value * 100, ref puntosCant);
                    }
                    else if (x == 10 && y > 10)
                    {
                        // Left edge: x is 10 and y is above 10. (10, 10) is on the top edge and
                        // was already handled by the first branch.
                        PintaCuartoCuadrante(ref x, ref y, ref aumentoVertical, v.PorcCantidadVendida.Value * 100, ref puntosCant);
                    }

                    // The totals chart repeats the quantity chart's steps with its own x2, y2 and
                    // step value, so the two charts advance independently.
                    var segmentoTotal = AñadeElemento("Segmento", string.Empty, nodoGraficoTotal);
                    AñadeAtributo("Color", colores[numcolor].Name, segmentoTotal);
                    var puntosTotal = AñadeElemento("Puntos", string.Empty, segmentoTotal);
                    AñadeElemento("Punto", $"{x2.ToString().Replace(",", ".")}, {y2.ToString().Replace(",", ".")}", puntosTotal);

                    // Same edge tests as above, driven by PorcTotalVentas scaled to the 0–100
                    // range. For example, 0.4 is passed as 40.
                    if (y2 == 10 && x2 < 260d)
                    {
                        if (x2 >= 135d)
                            PintaPrimerCuadrante(ref x2, ref y2, ref aumentoHorizontal, v.PorcTotalVentas.Value * 100, ref puntosTotal);
                        else
                            PintaQuintoCuadrante(ref x2, ref y2, ref aumentoHorizontal, v.PorcTotalVentas.Value * 100, ref puntosTotal);
                    }
                    else if (x2 == 260 && y2 < 110)
                    {
                        PintaSegundoCuadrante(ref x2, ref y2, ref aumentoHorizontal, v.PorcTotalVentas.Value * 100, ref puntosTotal);
                    }
                    else if (y2 == 110 && x2 > 10)
                    {
                        PintaTercerCuadrante(ref x2, ref y2, ref aumentoHorizontal, v.PorcTotalVentas.Value * 100, ref puntosTotal);
                    }
                    else if (x2 == 10 && y2 > 10)
                    {
                        PintaCuartoCuadrante(ref x2, ref y2, ref aumentoHorizontal, v.PorcTotalVentas.Value * 100, ref puntosTotal);
                    }

                    // Incremented only after the row and both of its segments have used the
                    // current color.
                    numcolor++;
                }

                // The totals use plain ToString, unlike the per-row "c" currency format.
                AñadeAtributo("TotalProductos", totalImporte.ToString(), nodoTotales);
                AñadeAtributo("TotalBeneficios", beneficio.ToString(), nodoTotales);
            }
        }

        /// <summary>
        /// Writes the service part of a report, using the same layout and chart steps as the
        /// product part. Service rows carry no Coste or Beneficio attributes, so only the sales
        /// amount is totalled.
        /// </summary>
        private void CreaVentasPorServicios(XmlNode nodoAbuelo, DateTime fechaInicial, DateTime fechaFinal)
        {
            // An empty result adds no elements and leaves datos unchanged.
            var ventas = Service.VentaHistory.GetVentasServicios(fechaInicial, fechaFinal);

            if (ventas.Count > 0)
            {
                // Counts this section as having produced data, in the counter shared with the
                // other section builders.
                datos++;
                var nodoVentasServicios = AñadeElemento("VentasServicios", string.Empty, nodoAbuelo);
                var nodoTotales = AñadeElemento("TotalesServicios", string.Empty, nodoAbuelo);
                var nodoGraficoCant = AñadeElemento("GraficaServCant", string.Empty, nodoAbuelo);
                var nodoGraficoTotal = AñadeElemento("GraficaServTotal", string.Empty, nodoAbuelo);

                var colores = new List<System.Drawing.Color>() { System.Drawing.Color.Red, System.Drawing.Color.Blue, System.Drawing.Color.Gold, System.Drawing.Color.Green, System.Drawing.Color.Lavender, System.Drawing.Color.Brown, System.Drawing.Color.Beige, System.Drawing.Color.Coral, System.Drawing.Color.Khaki, System.Drawing.Color.Navy, System.Drawing.Color.Orange, System.Drawing.Color.PeachPuff, System.Drawing.Color.Purple, System.Drawing.Color.Teal, System.Drawing.Color.Violet };
                // Each chart starts at (135, 10) with a step of 12.5, independent of the other
                // sections because these are locals.
                var x = 135d;
                var x2 = 135d;
                var y = 10d;
                var y2 = 10d;
                var aumentoHorizontal = 12.5d;
                var aumentoVertical = 12.5d;
                var numcolor = 0;
                // The only sum in this section. It starts at 0 and is written to TotalesServicios
                // after the loop.
                decimal? totalImporte = 0;
                foreach (var v in ventas)
                {
                    // One catalog lookup per row, used only for its DepartamentoID.
                    var Servicio = Service.Catalogo.GetServicio(new ServicioRowKey() { ServicioID = v.ServicioID });

                    var departamento = sistemaDepartamento(Servicio.DepartamentoID);

                    // Wraps the color index back to Red after the fifteenth row.
                    if (numcolor == colores.Count)
                        numcolor = 0;

                    var nodoVentaServicio = AñadeElemento("Servicio", string.Empty, nodoVentasServicios);
                    // The ID is written with two trailing spaces, as in the other sections.
                    AñadeAtributo("ServicioID", $"{v.ServicioID}  ", nodoVentaServicio);
                    AñadeAtributo("Nombre", v.Nombre, nodoVentaServicio);
                    AñadeAtributo("Cant", (v.CantidadVendida).ToString(), nodoVentaServicio);
                    // The fraction is shown as a percentage with "p". .Value throws if the
                    // percentage is null.
                    AñadeAtributo("PorcCant", v.PorcCantidadVendida.Value.ToString("p"), nodoVentaServicio);
                    AñadeAtributo("PVP", v.Pvp.ToString("c"), nodoVentaServicio);
                    AñadeAtributo("Departamento", departamento, nodoVentaServicio);
                    AñadeAtributo("Total", v.TotalVentas.Value.ToString("c"), nodoVentaServicio);
                    totalImporte += v.TotalVentas.Value;
                    AñadeAtributo("PorcTotal", v.PorcTotalVentas.Value.ToString("p"), nodoVentaServicio);
                    AñadeAtributo("Color", colores[numcolor].Name, nodoVentaServicio);

                    var segmentoCant = AñadeElemento("Segmento", string.Empty, nodoGraficoCant);
                    AñadeAtributo("Color", colores[numcolor].Name, segmentoCant);
                    var puntosCant = AñadeElemento("Puntos", string.Empty, segmentoCant);
                    // Commas are replaced per number before joining, so the ", " separator between
                    // x and y is kept.
                    AñadeElemento("Punto", $"{x.ToString().Replace(",", ".")}, {y.ToString().Replace(",", ".")}", puntosCant);

                    // Same edge dispatch as the product section: top edge split at x 135, then the
                    // right, bottom and left edges.
                    if (y == 10 && x < 260d)
                    {
                        if (x >= 135d)
                            PintaPrimerCuadrante(ref x, ref y, ref aumentoVertical, v.PorcCantidadVendida.Value * 100, ref puntosCant);
                        else
                            PintaQuintoCuadrante(ref x, ref y, ref aumentoVertical, v.PorcCantidadVendida.Value * 100, ref puntosCant);
                    }
                    else if (x == 260 && y < 110)
                    {
                        PintaSegundoCuadrante(ref x, ref y, ref aumentoVertical, v.PorcCantidadVendida.Value * 100, ref puntosCant);
                    }
                    else if (y == 110 && x > 10)
                    {
                        PintaTercerCuadrante(ref x, ref y, ref aumentoVertical, v.PorcCantidadVendida.Value * 100, ref puntosCant);
                    }
                    else if (x == 10 && y > 10)
                    {
                        PintaCuartoCuadrante(ref x, ref y, ref aumentoVertical, v.PorcCantidadVendida.Value * 100, ref puntosCant);
                    }

                    var segmentoTotal = AñadeElemento("Segmento", string.Empty, nodoGraficoTotal);
                    AñadeAtributo("Color", colores[numcolor].Name, segmentoTotal);
                    var puntosTotal = AñadeElemento("Puntos", string.Empty, segmentoTotal);
                    // The starting point of the totals chart comes from x2 and y2 only, so it is
                    // unaffected by the quantity chart above.
                    AñadeElemento("Punto", $"{x2.ToString().Replace(",", ".")}, {y2.ToString().Replace(",", ".")}", puntosTotal);

                    // Uses PorcTotalVentas times 100, for example 0.1 becomes 10.
                    if (y2 == 10 && x2 < 260d)
                    {
                        if (x2 >= 135d)
                            PintaPrimerCuadrante(ref x2, ref y2, ref aumentoHorizontal, v.PorcTotalVentas.Value * 100, ref puntosTotal);
                        else
                            PintaQuintoCuadrante(ref x2, ref y2, ref aumentoHorizontal, v.PorcTotalVentas.Value * 100, ref puntosTotal);
                    }
                    else if (x2 == 260 && y2 < 110)
                    {
                        PintaSegundoCuadrante(ref x2, ref y2, ref aumentoHorizontal, v.PorcTotalVentas.Value * 100, ref puntosTotal);
                    }
                    else if (y2 == 110 && x2 > 10)
                    {
                        PintaTercerCuadrante(ref x2, ref y2, ref aumentoHorizontal, v.PorcTotalVentas.Value * 100, ref puntosTotal);
                    }
                    else if (x2 == 10 && y2 > 10)
                    {
                        PintaCuartoCuadrante(ref x2, ref y2, ref aumentoHorizontal, v.PorcTotalVentas.Value * 100, ref puntosTotal);
                    }

                    // Advances the color for the next service row.
                    numcolor++;
                }

                // Plain ToString, without the currency format used per row.
                AñadeAtributo("TotalServicios", totalImporte.ToString(), nodoTotales);
            }
        }

        /// <summary>
        /// Writes the bono part of a report with the same rows and two-chart layout as the service
        /// part.
        /// </summary>
        private void CreaVentasPorBonos(XmlNode nodoAbuelo, DateTime fechaInicial, DateTime fechaFinal)
        {
            // No rows means no elements and no increment of datos.
            var ventas = Service.VentaHistory.GetVentasBonos(fechaInicial, fechaFinal);

            if (ventas.Count > 0)
            {
                // Counts this section as having produced data, in the shared counter.
                datos++;
                var nodoVentasBonos = AñadeElemento("VentasBonos", string.Empty, nodoAbuelo);
                // In this section the totals element and its attribute are both named TotalBonos.
                var nodoTotales = AñadeElemento("TotalBonos", string.Empty, nodoAbuelo);
                var nodoGraficoCant = AñadeElemento("GraficaBonoCant", string.Empty, nodoAbuelo);
                var nodoGraficoTotal = AñadeElemento("GraficaBonoTotal", string.Empty, nodoAbuelo);

                var colores = new List<System.Drawing.Color>() { System.Drawing.Color.Red, System.Drawing.Color.Blue, System.Drawing.Color.Gold, System.Drawing.Color.Green, System.Drawing.Color.Lavender, System.Drawing.Color.Brown, System.Drawing.Color.Beige, System.Drawing.Color.Coral, System.Drawing.Color.Khaki, System.Drawing.Color.Navy, System.Drawing.Color.Orange, System.Drawing.Color.PeachPuff, System.Drawing.Color.Purple, System.Drawing.Color.Teal, System.Drawing.Color.Violet };
                var x = 135d;
                var x2 = 135d;
                var y = 10d;
                var y2 = 10d;
                var aumentoHorizontal = 12.5d;
                var aumentoVertical = 12.5d;
                var numcolor = 0;
                decimal? totalImporte = 0;
                // x and y belong to the quantity chart, x2 and y2 to the totals chart. Each
                // advances only through its own Pinta calls.
                foreach (var v in ventas)
                {
                    // One catalog lookup per bono row, used for its DepartamentoID.
                    var Bono = Service.Catalogo.GetBono(new BonoRowKey() { BonoID = v.BonoID });

                    var departamento = sistemaDepartamento(Bono.DepartamentoID);

                    // The color wraps after fifteen rows, as in the other sections.
                    if (numcolor == colores.Count)
                        numcolor = 0;

                    var nodoVentaBono = AñadeElemento("Bono", string.Empty, nodoVentasBonos);
                    // The ID is written with two trailing spaces.
                    AñadeAtributo("BonoID", $"{v.BonoID}  ", nodoVentaBono);
                    AñadeAtributo("Nombre", v.Nombre, nodoVentaBono);
                    AñadeAtributo("Cant", (v.CantidadVendida).ToString(), nodoVentaBono);
                    // .Value throws on a null percentage. The "p" format multiplies the fraction
                    // by 100.
                    AñadeAtributo("PorcCant", v.PorcCantidadVendida.Value.ToString("p"), nodoVentaBono);
                    AñadeAtributo("PVP", v.Pvp.ToString("c"), nodoVentaBono);
                    AñadeAtributo("Departamento", departamento, nodoVentaBono);
                    AñadeAtributo("Total", v.TotalVentas.Value.ToString("c"), nodoVentaBono);
                    totalImporte += v.TotalVentas.Value;
                    AñadeAtributo("PorcTotal", v.PorcTotalVentas.Value.ToString("p"), nodoVentaBono);
                    AñadeAtributo("Color", colores[numcolor].Name, nodoVentaBono);

                    var segmentoCant = AñadeElemento("Segmento", string.Empty, nodoGraficoCant);
                    AñadeAtributo("Color", colores[numcolor].Name, segmentoCant);
                    var puntosCant = AñadeElemento("Puntos", string.Empty, segmentoCant);
                    // The culture comma is replaced in each number before joining with ", ".
                    AñadeElemento("Punto", $"{x.ToString().Replace(",", ".")}, {y.ToString().Replace(",", ".")}", puntosCant);

                    // Edge dispatch: top edge (split at x 135), right edge x 260, bottom edge y
                    // 110, left edge x 10.
                    if (y == 10 && x < 260d)
                    {
                        if (x >= 135d)
                            PintaPrimerCuadrante(ref x, ref y, ref aumentoVertical, v.PorcCantidadVendida.Value * 100, ref puntosCant);
                        else
                            PintaQuintoCuadrante(ref x, ref y, ref aumentoVertical, v.PorcCantidadVendida.Value * 100, ref puntosCant);
                    }
                    else if (x == 260 && y < 110)
                    {
                        PintaSegundoCuadrante(ref x, ref y, ref aumentoVertical, v.PorcCantidadVendida.Value * 100, ref puntosCant);
                    }
                    else if (y == 110 && x > 10)
                    {
                        PintaTercerCuadrante(ref x, ref y, ref aumentoVertical, v.PorcCantidadVendida.Value * 100, ref puntosCant);
                    }
                    else if (x == 10 && y > 10)
                    {
                        PintaCuartoCuadrante(ref x, ref y, ref aumentoVertical, v.PorcCantidadVendida.Value * 100, ref puntosCant);
                    }

                    var segmentoTotal = AñadeElemento("Segmento", string.Empty, nodoGraficoTotal);
                    AñadeAtributo("Color", colores[numcolor].Name, segmentoTotal);
                    var puntosTotal = AñadeElemento("Puntos", string.Empty, segmentoTotal);
                    AñadeElemento("Punto", $"{x2.ToString().Replace(",", ".")}, {y2.ToString().Replace(",", ".")}", puntosTotal);

                    // The same dispatch for the totals chart, using PorcTotalVentas times 100.
                    if (y2 == 10 && x2 < 260d)
                    {
                        if (x2 >= 135d)
                            PintaPrimerCuadrante(ref x2, ref y2, ref aumentoHorizontal, v.PorcTotalVentas.Value * 100, ref puntosTotal);
                        else
                            PintaQuintoCuadrante(ref x2, ref y2, ref aumentoHorizontal, v.PorcTotalVentas.Value * 100, ref puntosTotal);
                    }
                    else if (x2 == 260 && y2 < 110)
                    {
                        PintaSegundoCuadrante(ref x2, ref y2, ref aumentoHorizontal, v.PorcTotalVentas.Value * 100, ref puntosTotal);
                    }
                    else if (y2 == 110 && x2 > 10)
                    {
                        PintaTercerCuadrante(ref x2, ref y2, ref aumentoHorizontal, v.PorcTotalVentas.Value * 100, ref puntosTotal);
                    }
                    else if (x2 == 10 && y2 > 10)
                    {
                        PintaCuartoCuadrante(ref x2, ref y2, ref aumentoHorizontal, v.PorcTotalVentas.Value * 100, ref puntosTotal);
                    }

                    // Moves to the next color after both segments are written.
                    numcolor++;
                }

                // The sum of TotalVentas, written without currency formatting.
                AñadeAtributo("TotalBonos", totalImporte.ToString(), nodoTotales);
            }
        }

        /// <summary>
        /// Maps a department ID to its display name. Only 1 gives "Peluqueria". Every other value,
        /// including 0 and negatives, gives "Estetica".
        /// </summary>
        private string sistemaDepartamento(int catalog)
        {
            if (catalog.Equals(1))
            {
                return "Peluqueria";
            }
            else
            {
                return "Estetica";
            }
        }

        /// <summary>
        /// Fills data.Data with the sales-statistics report: a Documento element with a Cabecera
        /// and a Datos element. Only the Documento element is appended to the document itself.
        /// </summary>
        private void LoadReportEstadisticasVenta(DateTime fechaInicial, DateTime fechaFinal, ReportRunData data)
        {
            data.Data.CreateXmlDeclaration("1.0", "utf-8", null);
            data.Data.CreateNode(XmlNodeType.Document, "Informe", string.Empty);
            // Documento becomes the document's element, and Cabecera and Datos are added under it.
            var documento = data.Data.CreateNode(XmlNodeType.Element, "Documento", string.Empty);
            data.Data.AppendChild(documento);

            var cabecera = data.Data.CreateElement("Cabecera");
            // The header uses the statistics title and the Nombre of the current security context.
            CreaCabeceraEmpresa(cabecera, TextResources.EstadisticasVenta, Source.Security.Current.Nombre);
            documento.AppendChild(cabecera);

            // Datos is filled while detached, with the parameters first and then the statistics,
            // and is appended once complete.
            var datossave = data.Data.CreateElement("Datos");
            CreaParametros(datossave, fechaInicial, fechaFinal);
            CreaEstadisticasVentas(datossave, fechaInicial, fechaFinal);
            documento.AppendChild(datossave);
        }

        /// <summary>
        /// Writes the customer statistics for the range: one Estadisticas element with counts,
        /// amounts and percentages, then two two-segment charts that compare men and women, one by
        /// new customers and one by sales.
        /// </summary>
        private void CreaEstadisticasVentas(XmlNode nodoPadre, DateTime fechaInicial, DateTime fechaFinal)
        {
            // No rows means no elements and no increment of datos.
            List<EstadisticasVenta> data = Service.VentaHistory.GetEstadisticasDeVentaByDate(fechaInicial, fechaFinal);
            if (data.Count > 0)
            {
                datos++;
                // Only the first entry is read. Any further entries are ignored.
                var estadVentas = data[0];

                // The ratio is computed on a 0–100 scale, and a total of 0 gives 0 instead of
                // dividing by zero. For example, 3 men out of 4 new customers gives 75.
                double porcH = ((estadVentas.NuevosClientesTotal > 0) ? estadVentas.NuevosClientesHombre * 100d / estadVentas.NuevosClientesTotal : 0d);
                double porcM = ((estadVentas.NuevosClientesTotal > 0) ? estadVentas.NuevosClientesMujer * 100d / estadVentas.NuevosClientesTotal : 0d);
                var nodoEstadistica = AñadeElemento("Estadisticas", string.Empty, nodoPadre);
                AñadeAtributo("TotalClientesActivos", estadVentas.TotalClientesActivos.ToString(), nodoEstadistica);
                AñadeAtributo("NuevosClientesTotal", estadVentas.NuevosClientesTotal.ToString(), nodoEstadistica);
                AñadeAtributo("NuevosClientesHombre", estadVentas.NuevosClientesHombre.ToString(), nodoEstadistica);
                AñadeAtributo("NuevosClientesMujer", estadVentas.NuevosClientesMujer.ToString(), nodoEstadistica);
                AñadeAtributo("TotalVentasClientes", estadVentas.TotalVentasClientes.ToString("c"), nodoEstadistica);
                AñadeAtributo("TotalVentasHombre", estadVentas.TotalVentasHombre.ToString("c"), nodoEstadistica);
                AñadeAtributo("TotalVentasMujeres", estadVentas.TotalVentasMujeres.ToString("c"), nodoEstadistica);
                // These percentages arrive on a 0–100 scale and are divided by 100 because "p"
                // multiplies by 100. For example, 60 becomes 0.6, which is shown as 60 percent.
                AñadeAtributo("PorcentajeVentasHombres", (estadVentas.PorcentajeVentasHombres/100).ToString("p"), nodoEstadistica);
                AñadeAtributo("PorcentajeVentasMujeres", (estadVentas.PorcentajeVentasMujeres/100).ToString("P"), nodoEstadistica);
                AñadeAtributo("NumTickets", estadVentas.NumTickets.ToString(), nodoEstadistica);
                AñadeAtributo("NumTicketsHombres", estadVentas.NumTicketsHombres.ToString(), nodoEstadistica);
                AñadeAtributo("NumTicketsMujeres", estadVentas.NumTicketsMujeres.ToString(), nodoEstadistica);
                AñadeAtributo("TicketMedio", estadVentas.TicketMedio.ToString("c"), nodoEstadistica);
                AñadeAtributo("TicketMedioHombres", estadVentas.TicketMedioHombres.ToString("c"), nodoEstadistica);
                AñadeAtributo("TicketMedioMujeres", estadVentas.TicketMedioMujeres.ToString("c"), nodoEstadistica);

                // The chart of new customers. Its point and step are locals of this method,
                // starting at (135, 10) with a step of 12.5.
                var nodoTotales = AñadeElemento("GraficaRegistros", string.Empty, nodoPadre);
                var x = 135d;
                var y = 10d;
                var aumento = 12.5d;

                var segmentoH = AñadeElemento("Segmento", string.Empty, nodoTotales);
                AñadeAtributo("Color", System.Drawing.Color.Red.Name, segmentoH);
                var puntosH = AñadeElemento("Puntos", string.Empty, segmentoH);
                AñadeElemento("Punto", $"{x.ToString().Replace(",", ".")}, {y.ToString().Replace(",", ".")}", puntosH);

                // The men's segment always starts at (135, 10), which is on the right half of the
                // top edge, so PintaPrimerCuadrante is called directly without the edge tests.
                PintaPrimerCuadrante(ref x, ref y, ref aumento, porcH, ref puntosH);

                var segmentoM = AñadeElemento("Segmento", string.Empty, nodoTotales);
                AñadeAtributo("Color", System.Drawing.Color.Blue.Name, segmentoM);
                var puntosM = AñadeElemento("Puntos", string.Empty, segmentoM);
                // The women's segment starts wherever the men's call left x and y.
                AñadeElemento("Punto", $"{x.ToString().Replace(",", ".")}, {y.ToString().Replace(",", ".")}", puntosM);

                // Edge dispatch for the women's segment: top edge split at x 135, then the right,
                // bottom and left edges, using exact equality.
                if (y == 10 && x < 260d)
                {
                    if (x >= 135d)
                        PintaPrimerCuadrante(ref x, ref y, ref aumento, porcM, ref puntosM);
                    else
                        PintaQuintoCuadrante(ref x, ref y, ref aumento, porcM, ref puntosM);
                }
                else if (x == 260 && y < 110)
                {
                    PintaSegundoCuadrante(ref x, ref y, ref aumento, porcM, ref puntosM);
                }
                else if (y == 110 && x > 10)
                {
                    PintaTercerCuadrante(ref x, ref y, ref aumento, porcM, ref puntosM);
                }
                else if (x == 10 && y > 10)
                {
                    PintaCuartoCuadrante(ref x, ref y, ref aumento, porcM, ref puntosM);
                }

                // The sales chart has its own point and step, so it is not affected by the
                // new-customers chart.
                var nodoTotales2 = AñadeElemento("GraficaVentas", string.Empty, nodoPadre);
                var x2 = 135d;
                var y2 = 10d;
                var aumento2 = 12.5d;

                var segmentoHV = AñadeElemento("Segmento", string.Empty, nodoTotales2);
                AñadeAtributo("Color", System.Drawing.Color.Red.Name, segmentoHV);
                var puntosHV = AñadeElemento("Puntos", string.Empty, segmentoHV);
                AñadeElemento("Punto", $"{x2.ToString().Replace(",", ".")}, {y2.ToString().Replace(",", ".")}", puntosHV);

                // The value is already on a 0–100 scale, so it is only cast to double and not
                // multiplied by 100.
                PintaPrimerCuadrante(ref x2, ref y2, ref aumento2, (double)estadVentas.PorcentajeVentasHombres, ref puntosHV);

                var segmentoMV = AñadeElemento("Segmento", string.Empty, nodoTotales2);
                AñadeAtributo("Color", System.Drawing.Color.Blue.Name, segmentoMV);
                var puntosMV = AñadeElemento("Puntos", string.Empty, segmentoMV);
                // The women's sales segment begins at the point where the men's sales call left x2
                // and y2.
                AñadeElemento("Punto", $"{x2.ToString().Replace(",", ".")}, {y2.ToString().Replace(",", ".")}", puntosMV);

                // Same dispatch as the new-customers chart, driven by PorcentajeVentasMujeres.
                if (y2 == 10 && x2 < 260d)
                {
                    if (x2 >= 135d)
                        PintaPrimerCuadrante(ref x2, ref y2, ref aumento2, (double)estadVentas.PorcentajeVentasMujeres, ref puntosMV);
                    else
                        PintaQuintoCuadrante(ref x2, ref y2, ref aumento2, (double)estadVentas.PorcentajeVentasMujeres, ref puntosMV);
                }
                else if (x2 == 260 && y2 < 110)
                {
                    PintaSegundoCuadrante(ref x2, ref y2, ref aumento2, (double)estadVentas.PorcentajeVentasMujeres, ref puntosMV);
                }
                else if (y2 == 110 && x2 > 10)
                {
                    PintaTercerCuadrante(ref x2, ref y2, ref aumento2, (double)estadVentas.PorcentajeVentasMujeres, ref puntosMV);
                }
                else if (x2 == 10 && y2 > 10)
                {
                    PintaCuartoCuadrante(ref x2, ref y2, ref aumento2, (double)estadVentas.PorcentajeVentasMujeres, ref puntosMV);
                }
            }
        }

        /// <summary>
        /// Fills data.Data with the sales-history report. The header and parameters are followed by
        /// the product, service and bono sections.
        /// </summary>
        private void LoadReportHistorialVentasXML(DateTime fechaInicial, DateTime fechaFinal, ReportRunData data)
        {
            data.Data.CreateXmlDeclaration("1.0", "utf-8", null);
            data.Data.CreateNode(XmlNodeType.Document, "Informe", string.Empty);
            var documento = data.Data.CreateNode(XmlNodeType.Element, "Documento", string.Empty);
            data.Data.AppendChild(documento);

            var cabecera = data.Data.CreateElement("Cabecera");
            // Uses the title resource HistorialVentasProductosServicios and the current user's
            // Nombre.
            CreaCabeceraEmpresa(cabecera, TextResources.HistorialVentasProductosServicios, Source.Security.Current.Nombre);
            documento.AppendChild(cabecera);

            var datossave = data.Data.CreateElement("Datos");
            CreaParametros(datossave, fechaInicial, fechaFinal);
            // The three calls run in this order, so their sections appear in Datos as products,
            // services, bonos.
            CreaHistorialVentasPorProductos(datossave, fechaInicial, fechaFinal);
            CreaHistorialVentasPorServicios(datossave, fechaInicial, fechaFinal);
            CreaHistorialVentasPorBonos(datossave, fechaInicial, fechaFinal);

            // Datos is appended only after all three sections have been added to it.
            documento.AppendChild(datossave);
        }

        /// <summary>
        /// Fills data.Data with the history grouped by family and subfamily. It has the same
        /// skeleton and title resource as LoadReportHistorialVentasXML, but calls the grouped
        /// section builders.
        /// </summary>
        private void LoadReportHistorialVentasFamiliasYSubfamiliasXML(DateTime fechaInicial, DateTime fechaFinal, ReportRunData data)
        {
            data.Data.CreateXmlDeclaration("1.0", "utf-8", null);
            data.Data.CreateNode(XmlNodeType.Document, "Informe", string.Empty);
            var documento = data.Data.CreateNode(XmlNodeType.Element, "Documento", string.Empty);
            data.Data.AppendChild(documento);

            var cabecera = data.Data.CreateElement("Cabecera");
            CreaCabeceraEmpresa(cabecera, TextResources.HistorialVentasProductosServicios, Source.Security.Current.Nombre);
            documento.AppendChild(cabecera);

            var datossave = data.Data.CreateElement("Datos");
            CreaParametros(datossave, fechaInicial, fechaFinal);
            // Called in the order products, services, bonos, which fixes the order of their
            // sections under Datos.
            CreaHistorialVentasPorProductosPorFamiliaYSubfamilia(datossave, fechaInicial, fechaFinal);
            CreaHistorialVentasPorServiciosPorFamiliaYSubfamilia(datossave, fechaInicial, fechaFinal);
            CreaHistorialVentasPorBonosPorFamiliaYSubfamilia(datossave, fechaInicial, fechaFinal);

            // The completed Datos element is attached as the last child of Documento.
            documento.AppendChild(datossave);
        }
    }
}
