/*
 * Declares three private enumerations nested in the partial InformeController class, so only that
 * class's code can name them; each member gets an implicit integer, counting up from zero in
 * declared order.
 */
using System.Windows;

using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Source;
using Pridabex.Windows.View;

namespace Pridabex.Windows.Controller
{
	internal partial class InformeController : BaseController
	{

		private enum TypeView
		{
			/// <summary>
			/// Day is 0 and Year is 5, so reordering these members changes their integer values.
			/// </summary>
			Day, Week, Fortnight, Month, Trimestre, Year
		}

		private enum PopupMode
		{
			None, FirstDate, SecondDate
		}

		private enum ReportType
		{
			/// <summary>
			/// Null comes first, so it has the value 0, which is also what default(ReportType)
			/// yields.
			/// </summary>
			Null,
			ResumenCaja,
			Produccion,
			Ventas,
			EstadisticasVenta,
			HistorialVentas,
			HistorialVentasEmpleados,
			HistorialVentasEmpleadosDesglosado,
			HistorialVentasFamiliasYSubfamilias,
			HistorialVentasFamilias,
			HistorialMovimientos,
			PrevisionVentas,
			TicketAgrupado,
			TicketExtenso,
			InventarioProductos,
			InventarioProductosValorado,
			InventarioProductosPorProveedor,
			InventarioProductosMinStock,
			InventarioProductosMinStockValorado,
			BonosPendientes,
			Impagos,
			ConsumoEmpleados,
			ConsumoEmpleadosAgrupado,
			InformeEmpleados,
			AperturaCaja,
			InformeAsistencias,
			InformePrevisiones,
			InformeVacaciones,
			RankingClientesVentas,
			RankingClientesAsistencias,
			MovimientosTarjeta,
			RankingClientesNuevos,
			ProcedenciaClientes,
			ClienteNoPresentado
		}

	}
}
