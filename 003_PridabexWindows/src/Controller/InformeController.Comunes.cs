/*
 * Builds the XML fragments that the report controller's report documents are assembled from: a
 * company header, date parameters, a signature block, per-employee product consumption with costs,
 * and stock listings grouped by department, family and subfamily. Every builder appends under a
 * caller-supplied node through AñadeElemento and AñadeAtributo, so the parent must already belong
 * to an XmlDocument. The builders that emit data increment the shared counter datos, and
 * SetTypeView resets it to zero when the period view changes. A chain of Pinta*Cuadrante methods
 * turns sales percentages into "x, y" points along a rectangular outline, carrying any leftover
 * percentage from one edge into the next.
 */
using ixsaNex.Pridabex.Data.Entities;
using System;
using System.Windows;
using System.Xml;
using Pridabex.Windows.Cache;
using Pridabex.Windows.Localization;
using Pridabex.Windows.Source;
using Telerik.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Linq;

namespace Pridabex.Windows.Controller
{
    using Empleado = ixsaNex.Pridabex.Data.Entities.Empleado;

    internal partial class InformeController : BaseController
    {
        private class ReportRunData
        {
            public ReportType Type;
            public long RunOn;
            public XmlDocument Data;
            public string ErrorMessage;
        }

        private class InfEmpleadoHora
        {
            public Guid EmpleadoId { get; set; }
            public DateTime Fecha { get; set; }
            public DateTime Hora { get; set; }
        }

        public class InfEmpleadoFecha
        {
            public DateTime Fecha { get; set; }
            public bool Vacaciones { get;  set; }
            public DateTime[] Horas { get; set; }
            public TimeSpan TotalHoras { get; set; }
        }

        public class InfEmpleado
        {
            public string Nombre { get; set; }
            public Guid EmpleadoId { get; set; }
            public InfEmpleadoFecha[] Fechas { get; set; }
            public TimeSpan TotalHoras { get; set; }
        }

        /// <summary>
        /// Returns true only if at least one employee had consumption rows; datos is incremented
        /// once per such employee, and employees with no rows get no Empleado node. Makes one
        /// history query per employee plus one catalog lookup per grouped product, so cost grows
        /// with employees times products.
        /// </summary>
        private bool CreaConsumosPorEmpleadoAgrupado(XmlNode nodoAbuelo, DateTime fechaInicial, DateTime fechaFinal, List<Empleado> empleados)
        {
            var creado = false;
            var nodoDatos = AñadeElemento("ConsumoProductosEmpleado", string.Empty, nodoAbuelo);
            decimal TotalCosteEmpleado = 0;
            foreach (var empleado in empleados)
            {
                decimal TotalCoste;
                TotalCoste = 0;

                // TotalCoste is reset for every employee, so it covers that employee only.
                var consumosProducto = Service.VentaHistory.GetConsumoProductoHistory(fechaInicial, fechaFinal, new EmpleadoRowKey { EmpleadoID = empleado.EmpleadoID });
                if (consumosProducto.Count > 0)
                {
                    // Collapses the employee's history rows to one entry per ProductoID, summing
                    // Cantidad and taking the name from the first row of the group; e.g. rows of 2
                    // and 3 units of the same product become one entry with Cantidad 5.
                    var consumoEmpleado = consumosProducto.GroupBy(c => c.ProductoID).Select(cl => new ConsumoProductoHistory()
                    {
                        ProductoNombre = cl.FirstOrDefault().ProductoNombre,
                        Cantidad = cl.Sum(c => c.Cantidad),
                        ProductoID = cl.FirstOrDefault().ProductoID,
                    }).ToList();
                    datos++;
                    creado = true;
                    var nodeResponsable = AñadeElemento("Empleado", string.Empty, nodoDatos);
                    AñadeAtributo("NombreEmpleado", string.Format("{0} {1}", empleado.Nombre,empleado.Apellidos), nodeResponsable);

                    var nodeProductos = AñadeElemento("Productos", string.Empty, nodeResponsable);
                    foreach (var consumo in consumoEmpleado)
                    {
                        var nodoProducto = AñadeElemento("Producto", string.Empty, nodeProductos);
                        AñadeAtributo("Nombre", consumo.ProductoNombre, nodoProducto);
                        AñadeAtributo("Cant", consumo.Cantidad.ToString(), nodoProducto);

                        var productoConsumo = Service.Catalogo.GetProducto(new ProductoRowKey { ProductoID = consumo.ProductoID });
                        AñadeAtributo("PVP", productoConsumo.Pvp.ToString("c"), nodoProducto);
                        // A product with no Coste is costed at 0, so it contributes nothing to
                        // either running total.
                        AñadeAtributo("Coste", productoConsumo.Coste.GetValueOrDefault(0).ToString("c"), nodoProducto);
                        AñadeAtributo("TotalCoste", (productoConsumo.Coste.GetValueOrDefault(0) * consumo.Cantidad).ToString("c"), nodoProducto);
                        AñadeAtributo("Departamento", CatalogoCache.GetDepartamentoById(productoConsumo.DepartamentoID).Nombre, nodoProducto);
                        // Family and subfamily names are looked up in the cache only when the ids
                        // are present; otherwise the attribute is an empty string.
                        AñadeAtributo("Familia", productoConsumo.CategoriaID.HasValue ? CatalogoCache.GetCategoriaById(productoConsumo.CategoriaID.Value).Nombre : string.Empty, nodoProducto);
                        AñadeAtributo("Subfamilia", productoConsumo.ClaseID.HasValue ? CatalogoCache.GetClaseById(productoConsumo.ClaseID.Value).Nombre : string.Empty , nodoProducto);
                        TotalCoste += productoConsumo.Coste.GetValueOrDefault(0) * consumo.Cantidad;
                        TotalCosteEmpleado += productoConsumo.Coste.GetValueOrDefault(0) * consumo.Cantidad;
                    }
                    AñadeAtributo("TotalCoste", TotalCoste.ToString("c"), nodeResponsable);
                }
                // Runs on every employee pass, including ones without consumption; appending an
                // attribute with an existing name replaces the earlier one, so the value left on
                // nodoDatos is the running total over all employees processed.
                AñadeAtributo("TotalCoste", TotalCosteEmpleado.ToString("c"), nodoDatos);
            }
            return creado;
        }

        /// <summary>
        /// Adds a Firma element holding a nested Firma element whose text is a "Firmar: ..." line
        /// for a handwritten signature.
        /// </summary>
        private void CreaFirma(XmlNode nodoAbuelo)
        {
            var nodoFirma = AñadeElemento("Firma", string.Empty, nodoAbuelo);
            var nodoBaseFimrma = AñadeElemento("Firma", string.Format("{0}: {1}", "Firmar", @".................."), nodoFirma);
        }

        /// <summary>
        /// Writes the title (upper-cased), user and current date and time as attributes on the
        /// given node, then adds an Empresa child with the company's data from the system service.
        /// </summary>
        public void CreaCabeceraEmpresa(XmlNode nodoAbuelo, string titulo, string userName)
        {
            AñadeAtributo("Titulo", titulo.ToUpper(), nodoAbuelo);
            AñadeAtributo("Usuario", userName, nodoAbuelo);
            // DateTime.Now is read separately for Fecha and Hora, so near midnight the two values
            // can come from different days.
            AñadeAtributo("Fecha", DateTime.Now.ToString("d"), nodoAbuelo);
            AñadeAtributo("Hora", DateTime.Now.ToString(TextResources.FormatoHora), nodoAbuelo);

            // se obtienen los datos de la empresa con la que se está trabajando
            var empresa = Service.Sistema.GetEmpresa();
            var nodoEmpresa = AñadeElemento("Empresa", string.Empty, nodoAbuelo);
            AñadeElemento("Nombre", empresa.Nombre, nodoEmpresa);
            AñadeElemento("Direccion", empresa.Direccion, nodoEmpresa);
            // Placeholders are used out of order: the result is "Poblacion, Ciudad
            // CodPostalLabel:Cp", with the postal code placed after its localized label.
            AñadeElemento("Poblacion", string.Format("{0}, {1} {3}:{2}",
                          empresa.Poblacion, empresa.Ciudad, empresa.Cp, TextResources.CodPostal), nodoEmpresa);
            AñadeElemento("CIF", empresa.Cif, nodoEmpresa);
            AñadeElemento("Telefono", empresa.Telefono, nodoEmpresa);
        }

        /// <summary>
        /// Adds one Parametro element per date, each rendered as "label: date" because the format
        /// puts the localized label first ({1}) and the short date second ({0}).
        /// </summary>
        private void CreaParametros(XmlNode nodoAbuelo, DateTime fechaInicial, DateTime fechaFinal)
        {
            var nodoParametros = AñadeElemento("Parametros", string.Empty, nodoAbuelo);
            AñadeElemento("Parametro", string.Format("{1}: {0}",
                          fechaInicial.ToString("d"), TextResources.FechaInicial), nodoParametros);
            AñadeElemento("Parametro", string.Format("{1}: {0}",
                          fechaFinal.ToString("d"), TextResources.FechaFinal), nodoParametros);
        }

        /// <summary>
        /// Overload for two date ranges, such as a period compared with another; each range becomes
        /// one "start - end" string in short date format, with no labels.
        /// </summary>
        private void CreaParametros(XmlNode nodoAbuelo, DateTime fechaInicial, DateTime fechaFinal, DateTime fechaInicialDos, DateTime fechaFinalDos)
        {
            var nodoParametros = AñadeElemento("Parametros", string.Empty, nodoAbuelo);
            AñadeElemento("Parametro", string.Format("{0} - {1}", fechaInicial.ToString("d"), fechaFinal.ToString("d")), nodoParametros);
            AñadeElemento("ParametroDos", string.Format("{0} - {1}", fechaInicialDos.ToString("d"), fechaFinalDos.ToString("d")), nodoParametros);
        }

        /// <summary>
        /// Relies on stockProductos arriving ordered by department, then family, then subfamily,
        /// because a new Linea or Clasificacion is opened whenever the id differs from the previous
        /// product's; unordered input would split one department into several Linea nodes.
        /// </summary>
        private void CreaStockProductos(List<StockProducto> stockProductos, XmlNode nodoAbuelo)
        {
            var departamentoActual = 0;
            // -1 is a sentinel no real or null id matches, so the first product of each department
            // always opens a Clasificacion.
            var familiaActual = -1;
            var subFamiliaActual = -1;
            var noProcesado = false;

            if (stockProductos.Count > 0)
            {
                // The StockProductos node and the datos increment happen before the
                // deleted-product filter, so they appear even if every product is filtered out.
                datos++;
                var nodoCategorias = AñadeElemento("StockProductos", string.Empty, nodoAbuelo);
                XmlNode nodoCategoria = null;
                XmlNode nodoClasificacion = null;

                // Fetches each product from the catalog, one service call per item, only to drop
                // those marked Eliminado; the original StockProducto objects are kept in their
                // input order.
                var productos = stockProductos.Select(producto => new { a = producto, clave = new ProductoRowKey { ProductoID = producto._productoID } })
                                              .Select(a => new { A = a, p = Service.Catalogo.GetProducto(a.clave) })
                                              .Where(a => !a.p.Eliminado)
                                              .Select(a => a.A.a)
                                              .ToList();

                decimal? precioTotal = 0;
                decimal? totalCategoria = 0;
                XmlNode nodoTotalCategoria = null;

                foreach (var producto in productos)
                {
                    if (producto.DepartamentoID != departamentoActual)
                    {
                        nodoCategoria = AñadeElemento("Linea", string.Empty, nodoCategorias);
                        AñadeAtributo("Nombre", producto.NombreDepartamento, nodoCategoria);
                        departamentoActual = producto.DepartamentoID;
                        familiaActual = -1;
                        subFamiliaActual = -1;
                        noProcesado = true;
                    }
                    // A null CategoriaID is tracked as 0: with familiaActual at -1, null != -1 is
                    // true, so familiaActual becomes 0; a following null then fails both tests and
                    // does not open a new group. A real id of 0 therefore shares the null group.
                    if (producto.CategoriaID != familiaActual || (producto.CategoriaID == null && familiaActual != 0))
                    {
                        if (producto.CategoriaID != null || familiaActual != 0)
                        {
                            familiaActual = producto.CategoriaID.GetValueOrDefault();
                            noProcesado = true;
                        }
                    }
                    if (producto.ClaseID != subFamiliaActual || (producto.ClaseID == null && subFamiliaActual != 0))
                    {
                        if (producto.ClaseID != null || subFamiliaActual != 0)
                        {
                            subFamiliaActual = producto.ClaseID.GetValueOrDefault();
                            noProcesado = true;
                        }
                    }
                    // Before opening a new Clasificacion, the subtotal of the previous one is
                    // written into it and reset, so each TotalCategoria holds only its own group's
                    // cost.
                    if (noProcesado)
                    {
                        if (nodoClasificacion != null)
                        {
                            nodoTotalCategoria = AñadeElemento("TotalCategoria", string.Empty, nodoClasificacion);
                            AñadeAtributo("Total", totalCategoria.GetValueOrDefault(0).ToString("c"), nodoTotalCategoria);
                            totalCategoria = 0;
                        }
                        nodoClasificacion = AñadeElemento("Clasificacion", string.Empty, nodoCategoria);
                        if (producto.NombreCategoria != null)
                        {
                            AñadeAtributo("Familia", producto.NombreCategoria, nodoClasificacion);
                        }
                        if (producto.NombreClase != null)
                        {
                            AñadeAtributo("Subfamilia", producto.NombreClase, nodoClasificacion);
                        }
                        noProcesado = false;
                    }
                    var nodoProducto = AñadeElemento("Producto", string.Empty, nodoClasificacion);

                    AñadeAtributo("ProductoID", string.Format("{0}  ", producto.ProductoID), nodoProducto);
                    AñadeAtributo("Nombre", producto.NombreProducto, nodoProducto);
                    // Stock and StockMinimo must have values here, since .Value is read without a
                    // check; StockMaximo may be null and then yields an empty attribute.
                    AñadeAtributo("Stock", producto.Stock.Value.ToString(), nodoProducto);
                    AñadeAtributo("StockMin", producto.StockMinimo.Value.ToString(), nodoProducto);
                    AñadeAtributo("StockMax", producto.StockMaximo.HasValue ? producto.StockMaximo.Value.ToString() : string.Empty, nodoProducto);

                    // Line cost is unit cost (0 when missing) times stock quantity; e.g. Coste
                    // 2.50 and Stock 4 give 10.00, added to both the group subtotal and the grand
                    // total.
                    var precio = producto.Coste.GetValueOrDefault(0) * Convert.ToDecimal(producto.Stock.Value);
                    AñadeAtributo("Coste", precio.ToString("c"), nodoProducto);
                    precioTotal += precio;
                    totalCategoria += precio;
                }

                // Closes the last group, which the loop never reaches, and writes the grand total;
                // both are skipped when filtering left no products.
                if (productos.Count() != 0)
                {
                    nodoTotalCategoria = AñadeElemento("TotalCategoria", string.Empty, nodoClasificacion);
                    AñadeAtributo("Total", totalCategoria.GetValueOrDefault(0).ToString("c"), nodoTotalCategoria);

                    var nodoTotalPrecio = AñadeElemento("TotalPrecio", string.Empty, nodoCategorias);
                    AñadeAtributo("Total", precioTotal.GetValueOrDefault(0).ToString("c"), nodoTotalPrecio);
                }
            }
        }

        /// <summary>
        /// Moves the point rightward along the first edge at 10 units per percent (125 / 12.5); if
        /// the slice reaches the edge's remaining share, x is clamped to 260 and any excess
        /// continues on the next edge with a fresh 25% share. Example: puntoX 200, porcRestante 5,
        /// porcVentas 8 gives x = 260, then 3% carries into the second edge, moving y by 12 and
        /// leaving 22%.
        /// </summary>
        private static void PintaPrimerCuadrante(ref double puntoX, ref double puntoY, ref double porcRestante, double porcVentas, ref XmlNode nodoPuntos)
        {
            if (porcRestante > porcVentas)
            {
                puntoX = puntoX + (porcVentas * 125) / 12.5;
                porcRestante = porcRestante - porcVentas;
                AñadeElemento("Punto", string.Format("{0}, {1}",
                              puntoX.ToString().Replace(',', '.'), puntoY.ToString().Replace(',', '.')), nodoPuntos);
            }
            else
            {
                puntoX = 260;
                AñadeElemento("Punto", string.Format("{0}, {1}",
                              puntoX.ToString().Replace(',', '.'), puntoY.ToString().Replace(',', '.')), nodoPuntos);
                // When the slice equals the remaining share exactly, the point stops at the corner
                // and the share resets to 25 without recursing.
                if (porcRestante < porcVentas)
                {
                    var nuevoPorVenta = porcVentas - porcRestante;
                    porcRestante = 25;
                    PintaSegundoCuadrante(ref puntoX, ref puntoY, ref porcRestante, nuevoPorVenta, ref nodoPuntos);
                }
                else
                {
                    porcRestante = 25;
                }
            }
        }

        /// <summary>
        /// Second edge: y grows at 4 units per percent (100 / 25) and is clamped at 110, with any
        /// leftover handed to the third edge.
        /// </summary>
        private static void PintaSegundoCuadrante(ref double puntoX, ref double puntoY, ref double porcRestante, double porcVentas, ref XmlNode nodoPuntos)
        {
            if (porcRestante > porcVentas)
            {
                puntoY = puntoY + (porcVentas * 100) / 25;
                porcRestante = porcRestante - porcVentas;
                AñadeElemento("Punto", string.Format("{0}, {1}",
                              puntoX.ToString().Replace(',', '.'), puntoY.ToString().Replace(',', '.')), nodoPuntos);
            }
            else
            {
                puntoY = 110;
                AñadeElemento("Punto", string.Format("{0}, {1}",
                              puntoX.ToString().Replace(',', '.'), puntoY.ToString().Replace(',', '.')), nodoPuntos);
                if (porcRestante < porcVentas)
                {
                    var nuevoPorVenta = porcVentas - porcRestante;
                    porcRestante = 25;
                    PintaTercerCuadrante(ref puntoX, ref puntoY, ref porcRestante, nuevoPorVenta, ref nodoPuntos);
                }
                else
                {
                    porcRestante = 25;
                }
            }
        }

        /// <summary>
        /// Third edge: x shrinks at 10 units per percent (250 / 25) back toward 10, with any
        /// leftover handed to the fourth edge.
        /// </summary>
        private static void PintaTercerCuadrante(ref double puntoX, ref double puntoY, ref double porcRestante, double porcVentas, ref XmlNode nodoPuntos)
        {
            if (porcRestante > porcVentas)
            {
                puntoX = puntoX - ((porcVentas * 250) / 25);
                porcRestante = porcRestante - porcVentas;
                AñadeElemento("Punto", string.Format("{0}, {1}",
                              puntoX.ToString().Replace(',', '.'), puntoY.ToString().Replace(',', '.')), nodoPuntos);
            }
            else
            {
                puntoX = 10;
                AñadeElemento("Punto", string.Format("{0}, {1}",
                              puntoX.ToString().Replace(',', '.'), puntoY.ToString().Replace(',', '.')), nodoPuntos);
                if (porcRestante < porcVentas)
                {
                    var nuevoPorVenta = porcVentas - porcRestante;
                    porcRestante = 25;
                    PintaCuartoCuadrante(ref puntoX, ref puntoY, ref porcRestante, nuevoPorVenta, ref nodoPuntos);
                }
                else
                {
                    porcRestante = 25;
                }
            }
        }

        /// <summary>
        /// Fourth edge: y shrinks at 4 units per percent toward 10, with any leftover passed on to
        /// the closing edge.
        /// </summary>
        private static void PintaCuartoCuadrante(ref double puntoX, ref double puntoY, ref double porcRestante, double porcVentas, ref XmlNode nodoPuntos)
        {
            if (porcRestante > porcVentas)
            {
                puntoY = puntoY - ((porcVentas * 100) / 25);
                porcRestante = porcRestante - porcVentas;
                AñadeElemento("Punto", string.Format("{0}, {1}",
                              puntoX.ToString().Replace(',', '.'), puntoY.ToString().Replace(',', '.')), nodoPuntos);
            }
            else
            {
                puntoY = 10;
                AñadeElemento("Punto", string.Format("{0}, {1}",
                              puntoX.ToString().Replace(',', '.'), puntoY.ToString().Replace(',', '.')), nodoPuntos);
                if (porcRestante < porcVentas)
                {
                    var nuevoPorVenta = porcVentas - porcRestante;
                    porcRestante = 25;
                    PintaQuintoCuadrante(ref puntoX, ref puntoY, ref porcRestante, nuevoPorVenta, ref nodoPuntos);
                }
                else
                {
                    porcRestante = 25;
                }
            }
        }

        /// <summary>
        /// Closing edge: moves x right at the same 10 units per percent as the first edge, with no
        /// clamp and no further carry, so the last slice ends wherever its percentage takes it.
        /// </summary>
        private static void PintaQuintoCuadrante(ref double puntoX, ref double puntoY, ref double porcRestante, double porcVentas, ref XmlNode nodoPuntos)
        {
            puntoX = puntoX + ((porcVentas * 125) / 12.5);
            porcRestante = porcRestante - porcVentas;
            AñadeElemento("Punto", string.Format("{0}, {1}",
                          puntoX.ToString().Replace(',', '.'), puntoY.ToString().Replace(',', '.')), nodoPuntos);
        }

        #region Methods helper XML

        /// <summary>
        /// Creates the element through the parent's OwnerDocument, so the parent must be a node
        /// inside a document rather than the XmlDocument itself, whose OwnerDocument is null. The
        /// new node is returned so callers can nest further elements or attributes under it.
        /// </summary>
        public static XmlNode AñadeElemento(string text, string value, XmlNode nodo)
        {
            XmlNode nodoProvisional = nodo.OwnerDocument.CreateElement(text);
            nodoProvisional.InnerText = value;
            nodo.AppendChild(nodoProvisional);
            return nodoProvisional;
        }

        /// <summary>
        /// Attributes are appended to the node's collection; reusing a name on the same node
        /// replaces the earlier attribute rather than adding a duplicate.
        /// </summary>
        public static void AñadeAtributo(string text, string value, XmlNode nodo)
        {
            XmlAttribute atributoProvisional = nodo.OwnerDocument.CreateAttribute(text);
            atributoProvisional.Value = value;
            nodo.Attributes.Append(atributoProvisional);
        }

        #endregion

        /// <summary>
        /// Changing the view resets datos to zero before relabelling the previous and next buttons
        /// with the localized text for the chosen period. Values not listed fall through to
        /// default, which leaves the current labels unchanged.
        /// </summary>
        private void SetTypeView(TypeView value)
        {
            datos = 0;
            _typeView = value;
            switch (_typeView)
            {
                case TypeView.Day:
                    Informes.btnPrev.Text = TextResources.DiaAnt;
                    Informes.btnPrev.ToolTip = TextResources.DiaAnt;
                    Informes.btnNext.Text = TextResources.DiaSig;
                    Informes.btnNext.ToolTip = TextResources.DiaSig;
                    break;
                case TypeView.Week:
                    Informes.btnPrev.Text = TextResources.SemAnt;
                    Informes.btnPrev.ToolTip = TextResources.SemAnt;
                    Informes.btnNext.Text = TextResources.SemSig;
                    Informes.btnNext.ToolTip = TextResources.SemSig;
                    break;
                case TypeView.Fortnight:
                    Informes.btnPrev.Text = TextResources.QuinAnt;
                    Informes.btnPrev.ToolTip = TextResources.QuinAnt;
                    Informes.btnNext.Text = TextResources.QuinSig;
                    Informes.btnNext.ToolTip = TextResources.QuinSig;
                    break;
                case TypeView.Month:
                    Informes.btnPrev.Text = TextResources.MesAnt;
                    Informes.btnPrev.ToolTip = TextResources.MesAnt;
                    Informes.btnNext.Text = TextResources.MesSig;
                    Informes.btnNext.ToolTip = TextResources.MesSig;
                    break;
                case TypeView.Trimestre:
                    Informes.btnPrev.Text = TextResources.TriAnt;
                    Informes.btnPrev.ToolTip = TextResources.TriAnt;
                    Informes.btnNext.Text = TextResources.TriSig;
                    Informes.btnNext.ToolTip = TextResources.TriSig;
                    break;
                case TypeView.Year:
                    Informes.btnPrev.Text = TextResources.AñoAnt;
                    Informes.btnPrev.ToolTip = TextResources.AñoAnt;
                    Informes.btnNext.Text = TextResources.AñoSig;
                    Informes.btnNext.ToolTip = TextResources.AñoSig;
                    break;
                default:
                    break;
            }
        }
    }
}
