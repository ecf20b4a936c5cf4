/*
 * Declares the sales operations the program calls through Service.Venta: tickets, the cash box,
 * clients, bonos, invoices, quotes and product consumption. VentaService implements them.
 */
using System;
using System.Collections.Generic;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.Biz
{
    public interface IVenta
    {
        /// <summary>
        /// Opening takes the cash box key, the employee who opens it and the starting float as a
        /// decimal. CerrarCaja is the closing counterpart and takes two amounts instead of one.
        /// </summary>
        void AbrirCaja(CajaRowKey cajaKey, EmpleadoRowKey empleado, decimal fondoInicial);
        /// <summary>
        /// Most Add methods here follow one pattern: the row goes in, and the key of the stored
        /// record comes back through an out parameter. Callers refer to the new record through that
        /// key.
        /// </summary>
        void AddCajaMovimiento(CajaMovimientoRow cajaMov, out CajaMovimientoRowKey cajaMovKey);
        void AddCliente(ClienteRow cliente, out ClienteRowKey clienteKey);
        void AddClienteFichaTecnico(ClienteFichaTecnicoRow ficha, out ClienteFichaTecnicoRowKey fichaKey);
        void AddClienteFoto(ClienteFotoRow clienteFoto, out ClienteFotoRowKey clienteFotoKey);
        void AddConsumoProducto(ConsumoProductoHistory consumoProducto, out ConsumoProductoRowKey consumoProductoRowKey);
        void AddTicketComentario(TicketComentarioRow ticketComentario, out TicketComentarioRowKey ticketComentarioKey);
        /// <summary>
        /// Unlike the out-parameter adders, AddFactura returns its key directly and takes a list of
        /// ticket keys, so one invoice can cover several tickets. GetTicketsFromFactura reads that
        /// list back as rows.
        /// </summary>
        FacturaRowKey AddFactura(List<TicketRowKey> listTicket, EmpleadoRowKey empleadoKey, DateTime fecha);
        void AddPresupuesto(PresupuestoRow data, out PresupuestoRowKey key);
        void AddPresupuestoLinea(PresupuestoLineaRow data, out PresupuestoLineaRowKey key);
        void AddTicket(TicketRow ticket, out TicketRowKey ticketKey);
        void AddTicketLinea(TicketLineaRow ticketLinea, out TicketLineaRowKey ticketLineaKey);
        /// <summary>
        /// Returns the key of a new ticket made from the original ticket's key, recorded under the
        /// given employee and cash box.
        /// </summary>
        TicketRowKey AddTicketRefund(TicketRowKey originalTicketKey, EmpleadoRowKey emplKey, CajaRowKey cajaKey);
        void AnotaAperturaCajon(AperturaCajonHistoricoRow row);
        /// <summary>
        /// Besides the box and the employee, it takes both fondoFinal and fondoActual. RecuentoCaja
        /// also takes fondoActual and returns a decimal.
        /// </summary>
        void CerrarCaja(CajaRowKey cajaKey, EmpleadoRowKey empleado, decimal fondoFinal, decimal fondoActual);
        /// <summary>
        /// Takes the whole list of payment rows for the ticket in one call, while DeleteTicketPago
        /// removes a single payment by its key.
        /// </summary>
        void ChangeTicketPayment(TicketRowKey ticketKey, List<TicketPagoRow> pagos);
        /// <summary>
        /// One call serves for both closing and cancelling a ticket, chosen by the cancelado flag.
        /// </summary>
        void CloseTicket(TicketRowKey ticketKey, EmpleadoRowKey empleadoKey, bool cancelado);
        void DeleteCliente(ClienteRowKey clienteKey);
        void DeleteClienteFoto(ClienteFotoRowKey clienteFotoKey);
        void DeletePresupuesto(PresupuestoRowKey key);
        void DeletePresupuestoLinea(PresupuestoLineaRowKey key);
        void DeleteTicketLinea(TicketLineaRowKey ticketLineaKey);
        void DeleteTicketPago(TicketPagoRowKey ticketPagoKey);
        List<ClienteServicioPendiente> GetBonosGenericosPendientesByCliente(Guid clienteID);
        List<ClienteServicioPendiente> GetBonosPendientesByCliente(Guid clienteID);
        CajaRow GetCaja(CajaRowKey cajaKey);
        /// <summary>
        /// Finds the current box by a plain string identifier rather than by a key type.
        /// </summary>
        CajaRowKey GetCajaActual(string hddID);
        /// <summary>
        /// Many queries here take a required start date and a nullable end date. Only the two
        /// GetCajaMovimientos overloads without an employee require both dates.
        /// </summary>
        List<CajaEstado> GetCajaEstado(CajaRowKey caja, EmpleadoRowKey empleadoID, DateTime fechaInicial, DateTime? fechaFinal);
        CajaHistoricoRow GetCajaHistorico(CajaHistoricoRowKey cajaHistoricoKey);
        List<CajaHistoricoApertura> GetCajaHistoricoApertura(DateTime from, DateTime? to);
        /// <summary>
        /// These overloads take either a single date or a start and close date.
        /// GetCajaHistoricoListByFecha takes the same range but returns a list of rows instead of
        /// one key.
        /// </summary>
        CajaHistoricoRowKey GetCajaHistoricoByFecha(CajaRowKey caja, DateTime fecha);
        CajaHistoricoRowKey GetCajaHistoricoByFecha(CajaRowKey caja, DateTime fechaInicio, DateTime fechCierre);
        List<CajaHistoricoRow> GetCajaHistoricoFuturo();
        List<CajaHistoricoRow> GetCajaHistoricoListByFecha(CajaRowKey caja, DateTime fechaInicio, DateTime fechCierre);
        CajaInfo GetCajaInfo(CajaRowKey cajaKey);
        /// <summary>
        /// The date-range overload of GetCajaInfo, with the same required start and nullable end as
        /// the queries around it.
        /// </summary>
        CajaInfo GetCajaInfo(CajaRowKey cajaKey, DateTime fechaInicial, DateTime? fechaFinal);
        List<CajaMovimientoEmpleado> GetCajaMovimientos(CajaRowKey caja, EmpleadoRowKey empleadoID, DateTime fechaInicial, DateTime? fechaFinal);
        List<CajaMovimientoRow> GetCajaMovimientos(CajaRowKey key, DateTime fechaInicial, DateTime fechaFinal);
        List<CajaMovimientoRow> GetCajaMovimientos(DateTime fechaInicial, DateTime fechaFinal);
        Cliente GetCliente(ClienteRowKey clienteKey);
        List<ixsaNex.Pridabex.Data.Entities.Comentario> GetClienteComentarios(Guid? clienteID, DateTime? fechaInicial);
        List<Ficha> GetClienteFichaTecnicoByCliente(ClienteRowKey cliente);
        Ficha GetClienteFichaTecnicoObservacionByCliente(ClienteRowKey cliente);
        List<ClienteFotoRow> GetClienteFotos(ClienteRowKey clienteKey);
        IList<ClienteProcedenciaRow> GetClienteProcedencias();
        ClienteServicioBonoRow GetClienteServicioBono(ClienteServicioBonoRowKey key);
        ClienteServicioBonoRow GetClienteServicioBonoByServicioAndCliente(long? servicioID, Guid clienteID);
        List<ClienteRow> GetClientesProcedencias(int idpro, DateTime fechaInicial, DateTime fechaFinal);
        ConsumoProductoRow GetConsumoProducto(ConsumoProductoRowKey consumoKey);
        Factura GetFactura(FacturaRowKey facturaKey);
        /// <summary>
        /// Answers through three out parameters: two nullable dates and a count. The result of the
        /// query comes back as a bool.
        /// </summary>
        bool GetFechasTicketFuturo(out DateTime? firstDate, out DateTime? lastDate, out int ticketsCount);
        DateTime GetLastDateFromFactura(int year);
        List<Ticket> GetOpenTickets(CajaRowKey cajaKey);
        Presupuesto GetPresupuesto(PresupuestoRowKey key);
        List<ClienteServicioPendiente> GetServiciosPendientesByBono(Guid clienteID, long bonoID);
        List<ClienteServicioPendiente> GetServiciosPendientesByCliente(Guid clienteID);
        List<CajaMovimientoTarjeta> GetTarjetaMovimientos(DateTime fechaInicial, DateTime? fechaFinal);
        Ticket GetTicket(TicketRowKey ticketKey);
        List<ixsaNex.Pridabex.Data.Entities.Comentario> GetTicketComentariosByCliente(ClienteRowKey cliente);
        List<TicketComentarioRow> GetTicketComentariosByTicketLineaID(int ticketlineaID);
        List<TicketRow> GetTicketsFromFactura(FacturaRowKey facturaKey);
        /// <summary>
        /// cajaKey defaults to null, so this can be called with no arguments.
        /// </summary>
        CajaHistoricoRow GetUltimoCajaHistorico(CajaRowKey cajaKey = null);
        decimal GetVentasDia();
        bool HasTicketUsedBond(TicketRowKey ticketid);
        /// <summary>
        /// Turns a stored quote into a ticket under the given employee and box, and returns the new
        /// ticket's key.
        /// </summary>
        TicketRowKey PresupuestoToTicket(PresupuestoRowKey key, EmpleadoRowKey empleadoKey, CajaRowKey cajaKey);
        decimal RecuentoCaja(CajaRowKey cajaKey, decimal fondoActual);
        void ResetClientePuntos(ClienteRowKey clienteKey);
        /// <summary>
        /// This SearchCliente overload matches one term and caps the results with maxItems. The
        /// next overload takes separate fields, an int procedencia, a nullable activos filter, and
        /// page and itemCount for paging.
        /// </summary>
        List<ClienteFotoSearchResult> SearchCliente(string term, int maxItems);
        List<ClienteSearchResult> SearchCliente(string nombre, string apellidos, string telefonoFijo, string telefonoMovil, string nif, string codigo, string puntuacion, int procedencia, bool? activos, int page, int itemCount);
        List<ClienteSearchResult> SearchClienteByCode(string codigo);
        List<FacturaSearchResult> SearchFactura(string nombreCliente, string nifCliente, string facturaCode, DateTime fechaInicial, DateTime? fechaFinal);
        List<PresupuestoSearchResult> SearchPresupuesto(Guid clienteID, string presupuestoCode, DateTime? fechaInicial, DateTime? fechaFinal);
        void SendEmailCaja(CajaHistoricoRow cHist);
        /// <summary>
        /// The only member here whose name starts in lower case. It takes a service key and returns
        /// a bool.
        /// </summary>
        bool serviceExistsIntoBono(ServicioRowKey servicioKey);
    }
}
