/*
 * Declares the sales history and report queries the program calls through Service.VentaHistory.
 * VentaHistoryService implements them.
 */
using System;
using System.Collections.Generic;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.Biz
{
    /// <summary>
    /// Every member here is a Get method that returns a list or a single number, and none takes an
    /// out parameter.
    /// </summary>
    public interface IVentaHistory
    {
        /// <summary>
        /// The ByDay and ByMonth variants take a client and a required date range.
        /// GetAssistanceClienteInformeGeneral takes only the client.
        /// </summary>
        List<AssistanceClienteHistory> GetAsistenciaClienteInformeByDay(ClienteRowKey cliente, DateTime fechaInicial, DateTime fechaFinal);
        List<AssistanceClienteHistory> GetAsistenciaClienteInformeByMonth(ClienteRowKey cliente, DateTime fechaInicial, DateTime fechaFinal);
        List<AssistanceClienteHistory> GetAssistanceClienteInformeGeneral(ClienteRowKey cliente);
        List<BonoPendiente> GetBonosPendientes();
        List<CajaEmpleadoStat> GetCajaEmpleadoStat(CajaRowKey cajaID, DateTime fechaInicial, DateTime? fechaFinal);
        /// <summary>
        /// Same result type as the overload above, with an employee key added before the box.
        /// </summary>
        List<CajaEmpleadoStat> GetCajaEmpleadoStat(EmpleadoRowKey empleadoID, CajaRowKey caja, DateTime fechaInicial, DateTime? fechaFinal);
        List<VentaConsumoHistory> GetConsumoClienteInforme(ClienteRowKey clienteID, DateTime fechaInicial, DateTime fechaFinal, bool isProducto, bool isServicio);
        List<VentaConsumoHistory> GetConsumoClienteInformeGeneral(ClienteRowKey clienteID, bool isProducto, bool isServicio);
        List<ConsumoProductoHistory> GetConsumoProductoHistory(DateTime fechaInicial, DateTime fechaFinal, EmpleadoRowKey empleadoID);
        /// <summary>
        /// This overload adds departamento, categoria and clase as strings. The client sales
        /// reports take them as nullable ints, and GetVentasEmpleado takes them as key types.
        /// </summary>
        List<ConsumoProductoHistory> GetConsumoProductoHistory(DateTime fechaInicial, DateTime fechaFinal, EmpleadoRowKey empleadoID, string departamento, string categoria, string clase);
        List<FacturacionProduccion> GetDatosFacturacion(DateTime fechaInicial, DateTime? fechaFinal);
        List<ProduccionHistory> GetDatosProduccion(DateTime fechaInicial, DateTime? fechaFinal);
        /// <summary>
        /// Both dates are nullable here, unlike most reports, which require the start date.
        /// </summary>
        List<EstadisticasVenta> GetEstadisticasDeVentaByDate(DateTime? fechaInicial, DateTime? fechaFinal);
        /// <summary>
        /// Filters by an employee key and a client key, with no date range.
        /// </summary>
        List<TicketRow> GetLastTenTickets(EmpleadoRowKey empleadoID, ClienteRowKey clienteID);
        List<VentaTicketHistory> GetLastVentasTicketInforme(ClienteRowKey clienteID);
        List<TicketPagoRow> GetPagosTicket(TicketRowKey ticketKey);
        /// <summary>
        /// The only member that returns a double. The other single-number query,
        /// GetTotalVentasProductoByProductoID, returns a decimal.
        /// </summary>
        double GetPointsFromTicket(TicketRowKey ticketKey);
        List<PrevisionVentasInforme> GetPrevisionVentasByAppointments(DateTime? fechaInicial, DateTime? fechaFinal);
        List<ServicioPendiente> GetServiciosPendientes();
        List<StockProducto> GetStockMinProductos();
        List<StockProducto> GetStockProductos();
        List<StockProducto> GetStockProductosInactivos();
        List<StockProductoProveedor> GetStockProductosProveedor();
        /// <summary>
        /// Overloads with and without a cash box key. GetTicketsNoFacturados takes the same five
        /// parameters as the cash-box overload.
        /// </summary>
        List<TicketRow> GetTickets(CajaRowKey caja, EmpleadoRowKey empleadoID, ClienteRowKey clienteID, DateTime fechaInicial, DateTime? fechaFinal);
        List<TicketRow> GetTickets(EmpleadoRowKey empleadoID, ClienteRowKey clienteID, DateTime fechaInicial, DateTime? fechaFinal);
        List<RankingAsistencias> GetTicketsAgrupadosByCLientByDateTotalAsistenciasByDay(DateTime fechaInicial, DateTime? fechaFinal);
        List<RankingVentas> GetTicketsAgrupadosByCLientByDateTotalVentas(DateTime fechaInicial, DateTime? fechaFinal);
        List<TicketByDay> GetTicketsAgrupadosInformeByDate(DateTime fechaInicial, DateTime? fechaFinal);
        List<TicketHistory> GetTicketsExtensoInformeByDate(DateTime fechaInicial, DateTime? fechaFinal);
        List<TicketRow> GetTicketsNoFacturados(CajaRowKey caja, EmpleadoRowKey empleadoID, ClienteRowKey clienteID, DateTime fechaInicial, DateTime? fechaFinal);
        /// <summary>
        /// The product and employee filters are a nullable long and a nullable Guid rather than row
        /// key types.
        /// </summary>
        decimal GetTotalVentasProductoByProductoID(long? productoID, Guid? empleadoID, DateTime fechaInicial, DateTime? fechaFinal);
        /// <summary>
        /// Unlike the product and service variants, both dates of the bono query are nullable.
        /// </summary>
        List<VentaBonoHistoryDate> GetVentasBonoByBonoID(long? bonoID, Guid? empleadoID, DateTime? fechaInicial, DateTime? fechaFinal);
        List<VentaBonoHistory> GetVentasBonos(DateTime fechaInicial, DateTime? fechaFinal);
        List<VentaClienteHistory> GetVentasClienteGeneral(ClienteRowKey clienteID, DateTime fechaInicial, DateTime fechaFinal);
        /// <summary>
        /// The inclProd and inclServBonus flags, passed together with the nullable department,
        /// category and class ids, pick which kinds of sale lines the report takes in.
        /// </summary>
        List<VentaClienteHistory> GetVentasClienteInformeByDay(ClienteRowKey cliente, DateTime fechaInicial, DateTime fechaFinal, int? departamentoID, int? categoriaID, int? claseID, bool inclProd, bool inclServBonus);
        List<VentaClienteHistory> GetVentasClienteInformeByMonth(ClienteRowKey cliente, DateTime fechaInicial, DateTime fechaFinal, int? departamentoID, int? categoriaID, int? claseID, bool inclProd, bool inclServBonus);
        /// <summary>
        /// Identifies the client by a raw Guid, where its ByDay and ByMonth siblings take a
        /// ClienteRowKey.
        /// </summary>
        List<VentaClienteHistory> GetVentasClienteInformeGeneral(Guid clienteID, int? departamentoID, int? categoriaID, int? claseID, bool inclProd, bool inclServBonus);
        List<VentaEmpleadoHistory> GetVentasEmpleado(EmpleadoRowKey empleadoID, DateTime fechaInicial, DateTime fechaFinal, DepartamentoRowKey departamento, CategoriaRowKey categoria, ClaseRowKey clase, bool prodOrServ);
        /// <summary>
        /// This overload drops the department, category and class filters but keeps the prodOrServ
        /// flag. GetVentasEmpleadoInforme takes a nullable bool named prod instead.
        /// </summary>
        List<VentaEmpleadoHistory> GetVentasEmpleado(EmpleadoRowKey empleadoID, DateTime fechaInicial, DateTime fechaFinal, bool prodOrServ);
        List<VentaEmpleadoHistory> GetVentasEmpleadoInforme(EmpleadoRowKey empleadoID, DateTime fechaInicial, DateTime fechaFinal, bool? prod);
        List<VentaProductoHistoryDate> GetVentasProductoByProductoID(long? productoID, Guid? empleadoID, DateTime fechaInicial, DateTime? fechaFinal);
        List<VentaProductoHistory> GetVentasProductos(DateTime fechaInicial, DateTime? fechaFinal);
        List<VentaServicioHistoryDate> GetVentasServicioByServicioID(long? servicioID, Guid? empleadoID, DateTime fechaInicial, DateTime? fechaFinal);
        List<VentaServicioHistory> GetVentasServicios(DateTime fechaInicial, DateTime? fechaFinal);
        List<VentaTicketHistory> GetVentasTicketInforme(ClienteRowKey clienteID, DateTime fechaInicial, DateTime fechaFinal);
    }
}
