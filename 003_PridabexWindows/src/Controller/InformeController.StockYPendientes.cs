/*
 * Builds the XML data behind several business reports: billing totals per tax rate, SMS balance
 * movements, product stock, pending vouchers and services, clients with outstanding balances, and
 * staff consumption. Each LoadReport method fills the XmlDocument held in the ReportRunData with a
 * Documento element that holds a Cabecera and a Datos element. It then hands Datos to Crea
 * methods, which query the back-end services and add child elements and attributes through
 * AñadeElemento and AñadeAtributo. Every section that finds rows increments the shared datos
 * counter, and empty results set data.ErrorMessage instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using ixsaNex.Pridabex.Biz;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.API.Common.Marketing.DTO;
using Pridabex.API.Common.Marketing.Services;
using Pridabex.Services.Client;
using Pridabex.Services.Client.Exceptions;
using Pridabex.Windows.Cache;
using Pridabex.Windows.Localization;
using Pridabex.Windows.Source;

namespace Pridabex.Windows.Controller
{
	using Empleado = ixsaNex.Pridabex.Data.Entities.Empleado;

	/// <summary>
	/// Controlador de reportes
	/// </summary>
	internal partial class InformeController : BaseController
	{
		#region Facturacion

		/// <summary>
		/// Adds one TipoImpuesto element per tax rate returned for the date range, plus the grand
		/// totals, and does nothing at all when the service returns no rows.
		/// </summary>
		private void CreaDatosFacturacionTickets(XmlNode nodoAbuelo, DateTime fechaInicial, DateTime fechaFinal)
		{
			var listaProductos = Service.VentaHistory.GetDatosFacturacion(fechaInicial, fechaFinal);
			if (listaProductos.Count > 0)
			{
				// datos here is the class-level counter, not the local XmlElement of the same name
				// used in the LoadReport methods; it goes up once for each report section that
				// produced data.
				datos++;
				double totalBase = 0;
				double totalImpuesto = 0;
				double totalDescuentos = 0;
				double totaldef = 0;
				XmlNode nodoCentro = AñadeElemento("datosFacturacion", string.Empty, nodoAbuelo);
				foreach (var operacion in listaProductos)
				{
					totalBase += operacion.FacturacionSinIVA;
					totalImpuesto += operacion.IVA;
					totalDescuentos += operacion.Descuentos;
					totaldef += operacion.FacturacionConIVA;
					XmlNode cNodo = AñadeElemento("TipoImpuesto", string.Empty, nodoCentro);

					// Rows without a tax name get a label built from the rate, e.g. PorcImpuesto
					// 21 gives "(Imp.) 21%", formatted with the current culture.
					string titulo = string.IsNullOrEmpty(operacion.NombreImpuesto) ? "(Imp.) " + operacion.PorcImpuesto.ToString() + "%" : operacion.NombreImpuesto;
					AñadeAtributo("porcImpuesto", titulo, cNodo);
					AñadeAtributo("FacturacionSinIVA", operacion.FacturacionSinIVA.ToString("c"), cNodo);
					AñadeAtributo("FacturacionConIVA", operacion.FacturacionConIVA.ToString("c"), cNodo);
					AñadeAtributo("IVA", operacion.IVA.ToString("c"), cNodo);
				}

				// The TotalTickets block is appended to nodoAbuelo, so it sits beside
				// datosFacturacion rather than inside it.
				XmlNode totaleshijo = AñadeElemento("TotalTickets", string.Empty, nodoAbuelo);
				XmlNode totalesnieto = AñadeElemento("TotalTicket", string.Empty, totaleshijo);
				AñadeAtributo("TotalBase", totalBase.ToString("c"), totalesnieto);
				AñadeAtributo("TotalImpuesto", totalImpuesto.ToString("c"), totalesnieto);
				AñadeAtributo("TotalAbsoluto", totaldef.ToString("c"), totalesnieto);

				AñadeAtributo("TotalSinIVA", totalBase.ToString("c"), nodoCentro);
				AñadeAtributo("TotalIVA", totalImpuesto.ToString("c"), nodoCentro);
				// TotalConIVA is base plus tax summed separately, whereas TotalAbsoluto above uses
				// the summed FacturacionConIVA values, so the two attributes can differ if a row's
				// figures do not add up.
				AñadeAtributo("TotalConIVA", (totalBase + totalImpuesto).ToString("c"), nodoCentro);
				AñadeAtributo("TotalDescuentos", totalDescuentos.ToString("c"), nodoCentro);
			}
		}

		#endregion

		#region Historial Movimientos

		/// <summary>
		/// Builds the SMS movement report: header, date parameters, then the movement rows, with
		/// Datos attached to Documento only after it is filled.
		/// </summary>
		private void LoadReportHistorialMovimientosXml(DateTime fechaInicial, DateTime fechaFinal, ReportRunData data)
		{
			data.Data.CreateXmlDeclaration("1.0", "utf-8", null);
			data.Data.CreateNode(XmlNodeType.Document, "Informe", string.Empty);

			var documento = data.Data.CreateNode(XmlNodeType.Element, "Documento", string.Empty);
			data.Data.AppendChild(documento);

			var cabecera = data.Data.CreateElement("Cabecera");
			CreaCabeceraEmpresa(cabecera, TextResources.HistorialMovimientos, Security.Current.Nombre);
			documento.AppendChild(cabecera);

			var datos = data.Data.CreateElement("Datos");
			CreaParametros(datos, fechaInicial, fechaFinal);

			CreaHistorialMovimientos(datos, fechaInicial, fechaFinal, data);
			documento.AppendChild(datos);
		}

		/// <summary>
		/// Reads SMS balance transactions from the connected service and writes one HistorialM
		/// element per transaction inside the range; no rows and any exception both end in the same
		/// InfoNoMovimientos message.
		/// </summary>
		private void CreaHistorialMovimientos(XmlNode nodoAbuelo, DateTime fechaInicial, DateTime fechaFinal, ReportRunData data)
		{
			var info = ConnectedServicesDevice.Instance.Resolve<ISmsTransactions>();
			try
			{
				// Blocks on the asynchronous call through Result, so a failure surfaces here and
				// is handled by the catch blocks below.
				var trans = info.GetTransactionsAsync(fechaInicial, fechaFinal).Result;
				if (trans.Count > 0)
				{
					datos++;
					XmlNode nodoCentro = AñadeElemento("HistorialMovimientos", string.Empty, nodoAbuelo);

					foreach (var sms in trans)
					{
						// Rows are filtered again on the client with inclusive bounds; a
						// transaction at 10:00 on the last day is skipped when fechaFinal is
						// midnight of that day.
						if (sms.Date < fechaInicial) continue;
						if (sms.Date > fechaFinal) continue;
						XmlNode cNodo = AñadeElemento("HistorialM", string.Empty, nodoCentro);
						// The movement is the change in balance, e.g. 150 after 100 before gives
						// "50 SMS", and a usage from 100 to 90 gives "-10 SMS"; F0 drops decimals.
						var cantidad = sms.Balance - sms.PreviuosBalance;
						AñadeAtributo("Cantidad", string.Format("{0} SMS", cantidad.ToString("F0")), cNodo);
						AñadeAtributo("SaldoActual", string.Format("{0} SMS", sms.Balance.ToString("F0")), cNodo);
						AñadeAtributo("Fecha", sms.Date.ToString(), cNodo);
						AñadeAtributo("Motivo", sms.TransactionType, cNodo);
						AñadeAtributo("SaldoAnterior", string.Format("{0} SMS", sms.PreviuosBalance.ToString("F0")), cNodo);
					}
				}
				else
					data.ErrorMessage = TextResources.InfoNoMovimientos;
			}
			catch (NetworkException)
			{
				data.ErrorMessage = TextResources.InfoNoMovimientos;
			}
			catch (Exception)
			{
				data.ErrorMessage = TextResources.InfoNoMovimientos;
			}
		}

		#endregion

		#region StockProductos

		/// <summary>
		/// The stock report lists active products and then inactive ones, and reports
		/// InfoNoProducts only when both queries are empty.
		/// </summary>
		private void LoadReportStockProductos(ReportRunData data)
		{
			data.Data.CreateXmlDeclaration("1.0", "utf-8", null);
			data.Data.CreateNode(XmlNodeType.Document, "Informe", string.Empty);

			var documento = data.Data.CreateNode(XmlNodeType.Element, "Documento", string.Empty);
			data.Data.AppendChild(documento);

			var cabecera = data.Data.CreateElement("Cabecera");
			CreaCabeceraEmpresa(cabecera, TextResources.REPORT_TITLE_StockProductos, Security.Current.Nombre);
			documento.AppendChild(cabecera);

			var datos = data.Data.CreateElement("Datos");
			bool creado = false;

			// The inactive section is always built; creado ends true if either the active or the
			// inactive query returned rows.
			creado = CreaStockProductos(datos);
			if (!creado) creado = CreaStockProductosInactivos(datos);
			else CreaStockProductosInactivos(datos);
			documento.AppendChild(datos);

			if (!creado)
			{
				data.ErrorMessage = TextResources.InfoNoProducts;
			}
		}

		/// <summary>
		/// Returns whether any active stock rows exist; the rows themselves are written by the list
		/// overload of the same name.
		/// </summary>
		private bool CreaStockProductos(XmlNode nodoAbuelo)
		{
			var stockProductos = Service.VentaHistory.GetStockProductos();

			decimal? totalCoste = 0;
			decimal? totalPorc = 0;
			foreach (StockProducto producto in stockProductos)
			{
				totalCoste += producto.Coste.GetValueOrDefault(0);
				totalPorc += producto.Coste.GetValueOrDefault(0) * Convert.ToDecimal(producto.Stock.Value);
			}

			CreaStockProductos(stockProductos, nodoAbuelo);

			return stockProductos.Count > 0;
		}

		/// <summary>
		/// Writes inactive products with their stock limits and stock value, followed by a
		/// TotalPrecio element, and returns false without touching the XML when there are none.
		/// </summary>
		private bool CreaStockProductosInactivos(XmlNode nodoAbuelo)
		{
			var stockProductos = Service.VentaHistory.GetStockProductosInactivos();

			if (stockProductos.Count > 0)
			{
				datos++;

				decimal TotalCoste = 0;
				decimal CosteFinal = 0;

				XmlNode nodoCentro = AñadeElemento("StockProductosInactivos", string.Empty, nodoAbuelo);

				foreach (StockProducto pro in stockProductos)
				{
					XmlNode cNodo = AñadeElemento("Producto", string.Empty, nodoCentro);
					AñadeAtributo("ProductoID", string.Format("{0}  ", pro.ProductoID), cNodo);

					AñadeAtributo("Nombre", pro.NombreProducto, cNodo);
					// Stock and StockMinimo are read with Value, so a row with either one null
					// throws InvalidOperationException; StockMaximo alone is optional and becomes
					// an empty string.
					AñadeAtributo("Stock", pro.Stock.Value.ToString(), cNodo);
					AñadeAtributo("StockMin", pro.StockMinimo.Value.ToString(), cNodo);
					AñadeAtributo("StockMax", !pro.StockMaximo.HasValue ? string.Empty : pro.StockMaximo.Value.ToString(),
						cNodo);
					// Stock value is unit cost times units on hand, e.g. cost 2.50 with stock 4
					// gives 10.00; a missing cost counts as 0.
					CosteFinal = pro.Coste.GetValueOrDefault(0) * Convert.ToDecimal(pro.Stock.Value);
					AñadeAtributo("Coste", CosteFinal.ToString("c"), cNodo);
					TotalCoste += CosteFinal;
				}

				if (stockProductos.Count != 0)
				{
					XmlNode precioTotalnodo = AñadeElemento("TotalPrecio", string.Empty, nodoCentro);
					// The grand total is written with plain ToString, not the currency format used
					// for each product's Coste.
					AñadeAtributo("Total", TotalCoste.ToString(), precioTotalnodo);
				}

				return true;
			}
			return false;
		}

		private void LoadReportStockMinProductos(ReportRunData data)
		{
			data.Data.CreateXmlDeclaration("1.0", "utf-8", null);
			data.Data.CreateNode(XmlNodeType.Document, "Informe", string.Empty);

			var documento = data.Data.CreateNode(XmlNodeType.Element, "Documento", string.Empty);
			data.Data.AppendChild(documento);

			var cabecera = data.Data.CreateElement("Cabecera");
			CreaCabeceraEmpresa(cabecera, TextResources.REPORT_TITLE_StockProductosMin, Security.Current.Nombre);
			documento.AppendChild(cabecera);

			var datos = data.Data.CreateElement("Datos");
			CreaStockMinProductos(datos, data);
			documento.AppendChild(datos);
		}

		/// <summary>
		/// Sorts products under their minimum stock by department, category, class and product name
		/// before rendering, so the report reads grouped; an empty list sets InfoNoProducts.
		/// </summary>
		private void CreaStockMinProductos(XmlNode nodoAbuelo, ReportRunData data)
		{
			var stockProductos = Service.VentaHistory.GetStockMinProductos();

			stockProductos =
				stockProductos.OrderBy(p => p.NombreDepartamento)
					.ThenBy(p => p.NombreCategoria)
					.ThenBy(p => p.NombreClase)
					.ThenBy(p => p._nombreProducto)
					.ToList();
			if (stockProductos.Count > 0)
				CreaStockProductos(stockProductos, nodoAbuelo);
			else
				data.ErrorMessage = TextResources.InfoNoProducts;
		}

		/// <summary>
		/// Same document layout as the other stock reports, but rows are grouped under their
		/// supplier.
		/// </summary>
		private void LoadReportStockProductosProveedor(ReportRunData data)
		{
			data.Data.CreateXmlDeclaration("1.0", "utf-8", null);
			data.Data.CreateNode(XmlNodeType.Document, "Informe", string.Empty);

			var documento = data.Data.CreateNode(XmlNodeType.Element, "Documento", string.Empty);
			data.Data.AppendChild(documento);

			var cabecera = data.Data.CreateElement("Cabecera");
			CreaCabeceraEmpresa(cabecera, TextResources.REPORT_TITLE_StockProductosProveedor, Security.Current.Nombre);
			documento.AppendChild(cabecera);

			var datos = data.Data.CreateElement("Datos");
			CreaStockMinProductosProveedor(datos, data);
			documento.AppendChild(datos);
		}

		private void CreaStockMinProductosProveedor(XmlNode nodoAbuelo, ReportRunData data)
		{
			var stockProductos = Service.VentaHistory.GetStockProductosProveedor();
			if (stockProductos.Count > 0)
				CreaStockProductosProveedor(stockProductos, nodoAbuelo);
			else
				data.ErrorMessage = TextResources.InfoNoProducts;
		}

		/// <summary>
		/// Writes one Proveedor element per run of consecutive rows with the same supplier name and
		/// puts each product under the current supplier.
		/// </summary>
		private void CreaStockProductosProveedor(List<StockProductoProveedor> stockProductos, XmlNode nodoAbuelo)
		{
			string nombreProveedor = string.Empty;

			if (stockProductos.Count > 0)
			{
				datos++;

				XmlNode nodoCentro = AñadeElemento("StockProductos", string.Empty, nodoAbuelo);
				XmlNode nodoProveedor = null;

				foreach (StockProductoProveedor pro in stockProductos)
				{
					// Rows without a supplier are given the localized placeholder name, which
					// changes the item in the caller's list as well.
					if (string.IsNullOrEmpty(pro.NombreProveedor))
					{
						pro.NombreProveedor = TextResources.SinProveedorAsignado;
					}

					// A new group opens only when the name changes from the previous row, so the
					// input must arrive ordered by supplier; otherwise the same supplier appears
					// in several Proveedor elements.
					if (pro.NombreProveedor != nombreProveedor)
					{
						nodoProveedor = AñadeElemento("Proveedor", string.Empty, nodoCentro);
						AñadeAtributo("Nombre", pro.NombreProveedor, nodoProveedor);
						nombreProveedor = pro.NombreProveedor;
					}


					XmlNode cNodo = AñadeElemento("Producto", string.Empty, nodoProveedor);
					AñadeAtributo("ProductoID", string.Format("{0}  ", pro.ProductoID), cNodo);
					AñadeAtributo("Nombre", pro.NombreProducto, cNodo);
					AñadeAtributo("Stock", pro.Stock.Value.ToString(), cNodo);
					AñadeAtributo("StockMin", pro.StockMinimo.Value.ToString(), cNodo);
					AñadeAtributo("StockMax", !pro.StockMaximo.HasValue ? string.Empty : pro.StockMaximo.Value.ToString(),
						cNodo);
					// Product cost here is unit cost times stock, with a null cost counted as 0.
					AñadeAtributo("Coste", (pro.Coste.GetValueOrDefault(0) * Convert.ToDecimal(pro.Stock.Value)).ToString("c"),
						cNodo);
				}
			}
		}

		#endregion

		#region Bonos Pendientes

		/// <summary>
		/// Pending services are only added when pending vouchers exist; with no vouchers the report
		/// gets the NoData message and the services query is not run.
		/// </summary>
		private void LoadReportBonosPendientes(ReportRunData data)
		{
			data.Data.CreateXmlDeclaration("1.0", "utf-8", null);
			data.Data.CreateNode(XmlNodeType.Document, "Informe", string.Empty);

			var documento = data.Data.CreateNode(XmlNodeType.Element, "Documento", string.Empty);
			data.Data.AppendChild(documento);

			var cabecera = data.Data.CreateElement("Cabecera");
			CreaCabeceraEmpresa(cabecera, TextResources.BonosPendientes, Security.Current.Nombre);
			documento.AppendChild(cabecera);

			var datos = data.Data.CreateElement("Datos");
			if (!CreaBonosPendientes(datos))
			{
				data.ErrorMessage = TextResources.REPORT_BonosPendientes_NoData;
			}
			else
				CreaServiciosPendientes(datos);
			documento.AppendChild(datos);
		}

		/// <summary>
		/// Groups pending vouchers by client, opening a Cliente element whenever ClienteID differs
		/// from the previous row, so the rows must come ordered by client.
		/// </summary>
		private bool CreaBonosPendientes(XmlNode nodoAbuelo)
		{
			var bonos = Service.VentaHistory.GetBonosPendientes();

			if (bonos.Count > 0)
			{
				datos++;

				Guid clienteID = Guid.Empty;

				XmlNode nodoBonos = AñadeElemento("ClientesBonos", string.Empty, nodoAbuelo);
				XmlNode nodoCliente = null;
				foreach (BonoPendiente pro in bonos)
				{
					if (!pro.ClienteID.Equals(clienteID))
					{
						clienteID = pro.ClienteID;

						nodoCliente = AñadeElemento("Cliente", string.Empty, nodoBonos);
						AñadeAtributo("ClienteID", string.Format("{0}  ", pro.ClienteID), nodoCliente);

						AñadeAtributo("Nombre", pro.Cliente, nodoCliente);
					}

					XmlNode nodoBono = AñadeElemento("Bono", string.Empty, nodoCliente);
					AñadeAtributo("BonoID", pro.BonoID.ToString(), nodoBono);
					AñadeAtributo("Bono", pro.Nombre, nodoBono);
					// A voucher without an expiry date gets an empty FechaCaducidad; dates use the
					// short date format of the current culture.
					AñadeAtributo("FechaCaducidad",
						pro.FechaCaducidad.HasValue ? pro.FechaCaducidad.Value.ToShortDateString() : string.Empty, nodoBono);
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// Mirrors the voucher grouping for pending services, adding the count of remaining uses;
		/// an empty result adds nothing and sets no message.
		/// </summary>
		private void CreaServiciosPendientes(XmlNode nodoAbuelo)
		{
			var servicios = Service.VentaHistory.GetServiciosPendientes();

			if (servicios.Count > 0)
			{
				datos++;

				Guid clienteID = Guid.Empty;

				XmlNode nodoBonos = AñadeElemento("ClientesServicios", string.Empty, nodoAbuelo);
				XmlNode nodoCliente = null;
				foreach (ServicioPendiente pro in servicios)
				{
					if (!pro.ClienteID.Equals(clienteID))
					{
						clienteID = pro.ClienteID;

						nodoCliente = AñadeElemento("Cliente", string.Empty, nodoBonos);
						AñadeAtributo("ClienteID", string.Format("{0}  ", pro.ClienteID), nodoCliente);

						AñadeAtributo("Nombre", pro.Cliente, nodoCliente);
					}

					XmlNode nodoServicio = AñadeElemento("Servicio", string.Empty, nodoCliente);
					AñadeAtributo("ServicioID", pro.ServicioID.ToString(), nodoServicio);
					AñadeAtributo("Servicio", pro.Nombre, nodoServicio);
					// NumUsosPendientes is read with Value, so it must be set on every row.
					AñadeAtributo("UsosPendientes", pro.NumUsosPendientes.Value.ToString(), nodoServicio);
					AñadeAtributo("FechaCaducidad",
						pro.FechaCaducidad.HasValue ? pro.FechaCaducidad.Value.ToShortDateString() : string.Empty, nodoServicio);
				}
			}
		}

		#endregion

		#region Clientes Morosos

		private void LoadReportImpagos(ReportRunData data)
		{
			data.Data.CreateXmlDeclaration("1.0", "utf-8", null);
			data.Data.CreateNode(XmlNodeType.Document, "Informe", string.Empty);

			var documento = data.Data.CreateNode(XmlNodeType.Element, "Documento", string.Empty);
			data.Data.AppendChild(documento);

			var cabecera = data.Data.CreateElement("Cabecera");
			CreaCabeceraEmpresa(cabecera, TextResources.ClientesMorosos, Security.Current.Nombre);
			documento.AppendChild(cabecera);

			var datos = data.Data.CreateElement("Datos");
			CreaClientesMorosos(datos, data);
			documento.AppendChild(datos);
		}

		/// <summary>
		/// Lists clients with outstanding balances, skipping those marked Eliminado, and writes the
		/// sum of their balances as totalsaldo on the Clientes element.
		/// </summary>
		private void CreaClientesMorosos(XmlNode nodoAbuelo, ReportRunData data)
		{
			// This report queries a VentaService created here, not the shared Service facade used
			// by the other reports.
			var ventaService = new VentaService();
			var clientes = ventaService.GetClientesMorosos().Where(c => !c.Eliminado).ToList();
			if (clientes.Count > 0)
			{
				datos++;
				decimal total = 0;
				XmlNode nodoImpagos = AñadeElemento("Clientes", string.Empty, nodoAbuelo);
				foreach (ClienteRow cl in clientes)
				{
					XmlNode nodoCliente = AñadeElemento("Cliente", string.Empty, nodoImpagos);
					AñadeAtributo("nombre", cl.Nombre, nodoCliente);
					AñadeAtributo("apellidos", cl.Apellidos, nodoCliente);
					AñadeAtributo("telefonoFijo", cl.TelefonoFijo, nodoCliente);
					AñadeAtributo("telefonoMovil", cl.TelefonoMovil, nodoCliente);
					AñadeAtributo("email", cl.Email, nodoCliente);
					AñadeAtributo("Saldo", cl.Saldo.GetValueOrDefault(0).ToString("c"), nodoCliente);
					total += cl.Saldo.Value;
				}

				AñadeAtributo("totalsaldo", total.ToString("c"), nodoImpagos);
			}
			else
				data.ErrorMessage = TextResources.InfoNoClientesImpagos;
		}

		#endregion

		#region Consumos empleados

		/// <summary>
		/// Builds the staff consumption report for active employees only, with one Empleado block
		/// per employee who consumed products in the range.
		/// </summary>
		private void LoadReportConsumoEmpleados(DateTime fechaInicial, DateTime fechaFinal, ReportRunData data)
		{
			data.Data.CreateXmlDeclaration("1.0", "utf-8", null);
			data.Data.CreateNode(XmlNodeType.Document, "Informe", string.Empty);

			var documento = data.Data.CreateNode(XmlNodeType.Element, "Documento", string.Empty);
			data.Data.AppendChild(documento);

			var cabecera = data.Data.CreateElement("Cabecera");
			CreaCabeceraEmpresa(cabecera, TextResources.REPORT_ConsumoEmpleados_Title, Security.Current.Nombre);
			documento.AppendChild(cabecera);

			var datos = data.Data.CreateElement("Datos");
			CreaParametros(datos, fechaInicial, fechaFinal);
			var empleados = Service.Centro.GetEmpleados().Where(e => e.Activo == (true)).ToList();

			CreaConsumosPorEmpleado(datos, fechaInicial, fechaFinal, empleados);

			documento.AppendChild(datos);
		}

		/// <summary>
		/// Runs one consumption query per employee and one catalogue lookup per consumption row,
		/// and returns true if any employee had rows.
		/// </summary>
		private bool CreaConsumosPorEmpleado(XmlNode nodoAbuelo, DateTime fechaInicial, DateTime fechaFinal,
			List<Empleado> empleados)
		{
			bool datosAgregados = false;
			// The ConsumoProductosEmpleado container is added even when no employee has
			// consumptions.
			XmlNode nodoConsumos = AñadeElemento("ConsumoProductosEmpleado", string.Empty, nodoAbuelo);
			decimal TotalCosteEmpleado = 0;
			foreach (Empleado empleado in empleados)
			{
				decimal calculoCoste = 0;
				var consumos = Service.VentaHistory.GetConsumoProductoHistory(fechaInicial, fechaFinal,
					new EmpleadoRowKey {EmpleadoID = empleado.EmpleadoID});
				if (consumos.Count > 0)
				{
					datos++;
					datosAgregados = true;
					XmlNode nodoEmpleado = AñadeElemento("Empleado", string.Empty, nodoConsumos);
					AñadeAtributo("NombreEmpleado", string.Format("{0} {1}", empleado.Nombre, empleado.Apellidos), nodoEmpleado);
					XmlNode nodoConsumo = AñadeElemento("Productos", string.Empty, nodoEmpleado);
					foreach (var cons in consumos)
					{
						XmlNode nodoProducto = AñadeElemento("Producto", string.Empty, nodoConsumo);

						AñadeAtributo("FechaHora", cons.FechaHora.ToString(), nodoProducto);
						AñadeAtributo("Nombre", cons.ProductoNombre, nodoProducto);
						AñadeAtributo("Cant", cons.Cantidad.ToString(), nodoProducto);


						var pro = Service.Catalogo.GetProducto(new ProductoRowKey {ProductoID = cons.ProductoID});
						AñadeAtributo("PVP", pro.Pvp.ToString("c"), nodoProducto);
						AñadeAtributo("Coste", pro.Coste.GetValueOrDefault(0).ToString("c"), nodoProducto);
						// Line cost is unit cost times quantity, e.g. cost 1.20 with Cantidad 3
						// gives 3.60; a missing cost counts as 0.
						AñadeAtributo("TotalCoste", (pro.Coste.GetValueOrDefault(0) * (decimal)cons.Cantidad).ToString("c"), nodoProducto);
						AñadeAtributo("Departamento",
							CatalogoCache.GetDepartamentoById(pro.DepartamentoID).Nombre,
							nodoProducto);
						// Category and class are optional on a product and give empty strings when
						// absent; the department is always looked up.
						AñadeAtributo("Familia",
							pro.CategoriaID.HasValue ? CatalogoCache.GetCategoriaById(pro.CategoriaID.Value).Nombre : string.Empty,
							nodoProducto);
						AñadeAtributo("Subfamilia",
							pro.ClaseID.HasValue ? CatalogoCache.GetClaseById(pro.ClaseID.Value).Nombre : string.Empty, nodoProducto);
						// The same line cost feeds both the per-employee subtotal and the running
						// total across all employees.
						calculoCoste += pro.Coste.GetValueOrDefault(0) * (decimal)cons.Cantidad;
						TotalCosteEmpleado += (pro.Coste.GetValueOrDefault(0) * (decimal)cons.Cantidad);
					}

					AñadeAtributo("TotalCoste", calculoCoste.ToString("c"), nodoEmpleado);
				}

				// Written on every pass through the employee loop with the running total so far,
				// including employees with no rows, so after the last employee it holds the total
				// over everyone.
				AñadeAtributo("TotalCoste", TotalCosteEmpleado.ToString("c"), nodoConsumos);
			}


			return datosAgregados;
		}

		/// <summary>
		/// The grouped variant uses the same header and parameters, with " Agrupado" appended to
		/// the localized title, and fills Datos through CreaConsumosPorEmpleadoAgrupado.
		/// </summary>
		private void LoadReportConsumoEmpleadosAgrupado(DateTime fechaInicial, DateTime fechaFinal, ReportRunData data)
		{
			data.Data.CreateXmlDeclaration("1.0", "utf-8", null);
			data.Data.CreateNode(XmlNodeType.Document, "Informe", string.Empty);

			var documento = data.Data.CreateNode(XmlNodeType.Element, "Documento", string.Empty);
			data.Data.AppendChild(documento);

			var cabecera = data.Data.CreateElement("Cabecera");
			CreaCabeceraEmpresa(cabecera, TextResources.REPORT_ConsumoEmpleados_Title + " Agrupado", Security.Current.Nombre);
			documento.AppendChild(cabecera);

			var datos = data.Data.CreateElement("Datos");
			CreaParametros(datos, fechaInicial, fechaFinal);
			var empleados = Service.Centro.GetEmpleados().Where(e => e.Activo == (true)).ToList();

			CreaConsumosPorEmpleadoAgrupado(datos, fechaInicial, fechaFinal, empleados);

			documento.AppendChild(datos);
		}
		#endregion
	}
}
