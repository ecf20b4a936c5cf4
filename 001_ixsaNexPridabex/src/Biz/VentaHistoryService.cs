/*
 * Forwards report requests for clients, employees, tills, products, services, vouchers and stock
 * to the query objects SPs and SPHistory, and returns their lists. Most ranged methods first
 * normalise their dates. A missing end becomes the current time, and an end earlier than the start
 * pulls the start back to the end, so those queries never receive an inverted range. Many methods
 * also turn a null client, employee or till key into Guid.Empty or 0 before the call. The client
 * sales and attendance series methods work differently: they widen the range to whole days, walk
 * it month by month or day by day, and insert a zero row for every period the query left out, so a
 * chart gets one point per period.
 */
using System;
using System.Collections.Generic;
using ixsaNex.Pridabex.Data.Entities;
using ixsaNex.Pridabex.DalCompact;
using System.Linq;
using System.Windows;

namespace ixsaNex.Pridabex.Biz
{
    /// <summary>
    /// Keeps no state of its own and caches nothing between calls, so each method can be called
    /// independently and in any order.
    /// </summary>
    public class VentaHistoryService : CommonService, IVentaHistory
    {
        /// <summary>
        /// Unfiltered sales for one client over the range, read through SPs rather than SPHistory.
        /// </summary>
        public List<VentaClienteHistory> GetVentasClienteGeneral(ClienteRowKey clienteID, DateTime fechaInicial, DateTime fechaFinal)
        {
            // An end earlier than the start collapses the range onto the end date rather than
            // swapping the two. For example, start 10 Mar and end 5 Mar become 5 Mar to 5 Mar.
            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal;
            }
            // The client key is dereferenced directly, so callers must pass a non-null key here;
            // only the filtered overloads below map null to Guid.Empty.
            return SPs.GetVentasClienteGeneral(clienteID.ClienteID, fechaInicial, fechaFinal);
        }

        public List<VentaClienteHistory> GetVentasCliente(ClienteRowKey clienteID, DateTime fechaInicial, DateTime fechaFinal, bool prodOrServ)
        {
            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal;
            }
            // Delegates with freshly constructed department, category and class keys, and the
            // filtered overload forwards their IDs unchanged to the query.
            return GetVentasCliente(clienteID, fechaInicial, fechaFinal, new DepartamentoRowKey(), new CategoriaRowKey(), new ClaseRowKey(), prodOrServ);
        }

        public List<VentaClienteHistory> GetVentasCliente(ClienteRowKey clienteID, DateTime fechaInicial, DateTime fechaFinal, DepartamentoRowKey departamento, CategoriaRowKey categoria, ClaseRowKey clase, bool prodOrServ)
        {
            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal;
            }
            // A null client is sent as Guid.Empty. The department, category and class keys are
            // dereferenced without checks, so they must not be null.
            return SPs.GetVentasCliente(clienteID == null ? Guid.Empty : clienteID.ClienteID, fechaInicial, fechaFinal, departamento.DepartamentoID, categoria.CategoriaID, clase.ClaseID, prodOrServ);
        }

        public List<VentaClienteHistory> GetVentasClienteInforme(Guid clienteID, DateTime fechaInicial, DateTime fechaFinal, int? departamentoID, int? categoriaID, int? claseID, bool? prod)
        {
            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal;
            }
            // The filters arrive as nullable ints and the product flag as bool?, and all are
            // forwarded unchanged, so the query decides what a null means.
            return SPs.GetVentasClienteInforme(clienteID, fechaInicial, fechaFinal, departamentoID, categoriaID, claseID, prod);
        }

        /// <summary>
        /// Takes no date range; it covers the client's whole history with the same department,
        /// category and class filters plus two include flags.
        /// </summary>
        public List<VentaClienteHistory> GetVentasClienteInformeGeneral(Guid clienteID, int? departamentoID, int? categoriaID, int? claseID, bool inclProd, bool inclServBonus)
        {
            return SPs.GetVentasClienteInformeGeneral(clienteID, departamentoID, categoriaID, claseID, inclProd, inclServBonus);
        }

        /// <summary>
        /// Builds a monthly sales series with one row per calendar month touched by the range,
        /// filling gaps with zero-amount rows. Nothing clamps the dates here, so an end in an
        /// earlier month than the start gives an empty list, and an earlier end in the same month
        /// still gives that one month.
        /// </summary>
        public List<VentaClienteHistory> GetVentasClienteInformeByMonth(ClienteRowKey cliente, DateTime fechaInicial, DateTime fechaFinal, int? departamentoID, int? categoriaID, int? claseID, bool inclProd, bool inclServBonus)
        {
           IEnumerable<VentaClienteHistory> temp;
            // The start is cut to midnight and the end is stretched to its last millisecond, so
            // both boundary days count in full. For example, 5 Mar 14:30 to 7 Mar 09:00 becomes 5
            // Mar 00:00:00.000 to 7 Mar 23:59:59.999.
            DateTime inInit = fechaInicial.Date;
            DateTime inEnd = fechaFinal.Date.AddDays(1).AddMilliseconds(-1);
            temp = SPHistory.GetVentasClienteInformeByMonth(cliente.ClienteID, inInit, inEnd, departamentoID, categoriaID, claseID, inclProd, inclServBonus);

            List<VentaClienteHistory> retVal = new List<VentaClienteHistory>();
            // The cursor starts on the first of the start month. A start of 15 Jan with an end of
            // 10 Mar gives entries for 1 Jan, 1 Feb and 1 Mar; 1 Apr fails the loop test.
            DateTime temp2 = new DateTime(inInit.Year, inInit.Month, 1);
            while (temp2 < inEnd)
            {
                // Rows are matched by exact equality on FechaHora, so a query row must be stamped
                // at midnight on the first of its month to be used. A row with any other timestamp
                // is skipped and replaced by a zero row, and when two rows share a date only the
                // first is taken.
                VentaClienteHistory t = temp.FirstOrDefault(T => T.FechaHora == temp2);
                // A missing month gets a placeholder that carries the client ID and a zero amount,
                // so the series has no holes.
                retVal.Add(t ?? new VentaClienteHistory { ClienteID = cliente.ClienteID, FechaHora = temp2, Importe = 0 });
                temp2 = temp2.AddMonths(1);
            }
            return retVal;
        }

        /// <summary>
        /// Daily version of the monthly series: one row per calendar day from the start date
        /// through the end date inclusive, zero-filled where the query has no row. An end date
        /// before the start date gives an empty list, because the cursor already fails the loop
        /// test.
        /// </summary>
        public List<VentaClienteHistory> GetVentasClienteInformeByDay(ClienteRowKey cliente, DateTime fechaInicial, DateTime fechaFinal, int? departamentoID, int? categoriaID, int? claseID, bool inclProd, bool inclServBonus)
        {
            IEnumerable<VentaClienteHistory> temp;
            DateTime inInit = fechaInicial.Date;
            DateTime inEnd = fechaFinal.Date.AddDays(1).AddMilliseconds(-1);
            temp = SPHistory.GetVentasClienteInformeByDay(cliente.ClienteID, inInit, inEnd, departamentoID, categoriaID, claseID, inclProd, inclServBonus);

            List<VentaClienteHistory> retVal = new List<VentaClienteHistory>();
            // From 3 Mar to 5 Mar the cursor takes 3, 4 and 5 Mar at midnight. 6 Mar 00:00 is
            // later than 5 Mar 23:59:59.999 and ends the loop.
            DateTime temp2 = inInit;
            while (temp2 < inEnd)
            {
                // Uses the same exact-match rule as the monthly series, so query rows must carry
                // their day at midnight.
                VentaClienteHistory t = temp.FirstOrDefault(T => T.FechaHora == temp2);
                retVal.Add(t ?? new VentaClienteHistory { ClienteID = cliente.ClienteID, FechaHora = temp2, Importe = 0 });
                temp2 = temp2.AddDays(1);
            }
            return retVal;
        }

        public List<AssistanceClienteHistory> GetAssistanceClienteInformeGeneral(ClienteRowKey cliente)
        {
            // Covers the client's whole attendance history, with no date range and no gap filling.
            return SPHistory.GetAssistanceClienteInformeGeneral(cliente.ClienteID);
        }

        /// <summary>
        /// Builds monthly visit counts the same way as the monthly sales series, with a zero-count
        /// placeholder for each month without visits.
        /// </summary>
        public List<AssistanceClienteHistory> GetAsistenciaClienteInformeByMonth(ClienteRowKey cliente, DateTime fechaInicial, DateTime fechaFinal)
        {
            IEnumerable<AssistanceClienteHistory> temp;
            DateTime inInit = fechaInicial.Date;
            DateTime inEnd = fechaFinal.Date.AddDays(1).AddMilliseconds(-1);
            temp = SPHistory.GetAssistanceClienteInformeByMonth(cliente.ClienteID, inInit, inEnd);

            List<AssistanceClienteHistory> retVal = new List<AssistanceClienteHistory>();
            DateTime temp2 = new DateTime(inInit.Year, inInit.Month, 1);
            while (temp2 < inEnd)
            {
                AssistanceClienteHistory t = temp.FirstOrDefault(T => T.FechaHora == temp2);
                // A matched row is added exactly as the query returned it; only an unmatched month
                // gets a new row with AssistanceCount 0.
                if (t != null)
                {
                    retVal.Add(t);
                }
                else
                {
                    retVal.Add(new AssistanceClienteHistory { ClienteID = cliente.ClienteID, FechaHora = temp2, AssistanceCount = 0 });
                }
             
                temp2 = temp2.AddMonths(1);
            }
            return retVal;
        }

        /// <summary>
        /// Daily visit counts, one row per day through the end date inclusive, with AssistanceCount
        /// 0 for each day the query did not return.
        /// </summary>
        public List<AssistanceClienteHistory> GetAsistenciaClienteInformeByDay(ClienteRowKey cliente, DateTime fechaInicial, DateTime fechaFinal)
        {
            IEnumerable<AssistanceClienteHistory> temp;
            DateTime inInit = fechaInicial.Date;
            DateTime inEnd = fechaFinal.Date.AddDays(1).AddMilliseconds(-1);
            temp = SPHistory.GetAssistanceClienteInformeByDay(cliente.ClienteID, inInit, inEnd);

            List<AssistanceClienteHistory> retVal = new List<AssistanceClienteHistory>();
            DateTime temp2 = inInit;
            while (temp2 < inEnd)
            {
                AssistanceClienteHistory t = temp.FirstOrDefault(T => T.FechaHora == temp2);
                if (t != null)
                {
                    retVal.Add(t);
                }
                else
                {
                    retVal.Add(new AssistanceClienteHistory { ClienteID = cliente.ClienteID, FechaHora = temp2, AssistanceCount = 0 });
                }
                temp2 = temp2.AddDays(1);
            }
            return retVal;
        }

        /// <summary>
        /// Unlike the series methods, these dates are not widened to whole days, so any time-of-day
        /// part reaches the ticket query as given, apart from the clamp.
        /// </summary>
        public List<VentaTicketHistory> GetVentasTicketInforme(ClienteRowKey clienteID, DateTime fechaInicial, DateTime fechaFinal)
        {
            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal;
            }
                       
            return SPs.GetTicketsClienteInforme(clienteID.ClienteID, fechaInicial, fechaFinal);
        }

        /// <summary>
        /// Takes no range and reads the client key without a null check, so the key must be
        /// non-null.
        /// </summary>
        public List<VentaTicketHistory> GetLastVentasTicketInforme(ClienteRowKey clienteID)
        {            
            return SPs.GetLastTicketClienteInforme(clienteID.ClienteID);
        }
        
        /// <summary>
        /// Covers the whole history; the product and service flags pass straight through to the
        /// query.
        /// </summary>
        public List<VentaConsumoHistory> GetConsumoClienteInformeGeneral(ClienteRowKey clienteID, bool isProducto, bool isServicio)
        {
            return SPs.GetConsumoClienteInformeGeneral(clienteID.ClienteID, isProducto, isServicio);
        
        }
        
        public List<VentaConsumoHistory> GetConsumoClienteInforme(ClienteRowKey clienteID, DateTime fechaInicial, DateTime fechaFinal, bool isProducto, bool isServicio)
        {
            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal;
            }

            return SPs.GetConsumoClienteInforme(clienteID.ClienteID, fechaInicial, fechaFinal, isProducto, isServicio);

        }

        public List<VentaEmpleadoHistory> GetVentasEmpleado(EmpleadoRowKey empleadoID, DateTime fechaInicial, DateTime fechaFinal, bool prodOrServ)
        {
            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal;
            }
            // Follows the same delegation pattern as the client overload, sending new department,
            // category and class keys to the filtered overload.
            return GetVentasEmpleado(empleadoID, fechaInicial, fechaFinal, new DepartamentoRowKey(), new CategoriaRowKey(), new ClaseRowKey(), prodOrServ);
        }

        public List<VentaEmpleadoHistory> GetVentasEmpleado(EmpleadoRowKey empleadoID, DateTime fechaInicial, DateTime fechaFinal, DepartamentoRowKey departamento, CategoriaRowKey categoria, ClaseRowKey clase, bool prodOrServ)
        {
            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal;
            }
            // A null employee becomes Guid.Empty. The department, category and class keys must be
            // non-null because their IDs are read directly.
            return SPs.GetVentasEmpleado(empleadoID == null ? Guid.Empty : empleadoID.EmpleadoID, fechaInicial, fechaFinal, departamento.DepartamentoID, categoria.CategoriaID, clase.ClaseID, prodOrServ);
        }

        public List<VentaEmpleadoHistory> GetVentasEmpleadoInforme(EmpleadoRowKey empleadoID, DateTime fechaInicial, DateTime fechaFinal, bool? prod )
        {
            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal;
            }
            // The employee key is read without a null check, and the nullable prod flag is
            // forwarded as it is.
            return SPs.GetVentasEmpleadoInforme(empleadoID.EmpleadoID, fechaInicial, fechaFinal, prod);
        }

        public List<ConsumoProductoHistory> GetConsumoProductoHistory(DateTime fechaInicial, DateTime fechaFinal, EmpleadoRowKey empleadoID)
        {
            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal;
            }
            // A null employee is replaced by a newly constructed key, and all three text filters
            // start empty before the overload below adds its wildcard.
            if (empleadoID != null)
            {
                return GetConsumoProductoHistory(fechaInicial, fechaFinal, empleadoID, string.Empty, string.Empty, string.Empty);
            }
            return GetConsumoProductoHistory(fechaInicial, fechaFinal, new EmpleadoRowKey(), string.Empty, string.Empty, string.Empty);
        }

        public List<ConsumoProductoHistory> GetConsumoProductoHistory(DateTime fechaInicial, DateTime fechaFinal, EmpleadoRowKey empleadoID, string departamento, string categoria, string clase)
        {
            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal;
            }
            // Each text filter gets a trailing %, the SQL LIKE form of a prefix match, so "Tinte"
            // is sent as "Tinte%". Text that already ends in % and is passed to this overload
            // directly ends up with a second one.
            departamento = string.Format("{0}%", departamento);
            categoria = string.Format("{0}%", categoria);
            clase = string.Format("{0}%", clase);
            // This null check covers callers that reach this overload directly; the first overload
            // never passes null.
            return SPs.GetConsumoProductoHistory(fechaInicial, fechaFinal, empleadoID == null ? Guid.Empty : empleadoID.EmpleadoID, departamento, categoria, clase);
        }

        public List<TicketRow> GetLastTenTickets(EmpleadoRowKey empleadoID, ClienteRowKey clienteID)
        {
            // A missing employee or client key becomes Guid.Empty before the query.
            Guid emp =empleadoID == null? Guid.Empty: empleadoID.EmpleadoID;
            Guid cli = clienteID == null? Guid.Empty: clienteID.ClienteID;
            // The leading 0 fills the till argument, the same position where the till-aware
            // GetTickets overload passes a till ID.
            return SPs.GetLastTenTickets(0, emp, cli);
        }

        public List<TicketRow> GetTickets(EmpleadoRowKey empleadoID, ClienteRowKey clienteID, DateTime fechaInicial, DateTime? fechaFinal)
        {
            // A missing end date means "up to now", taken from the local clock at the moment of
            // the call.
            if(!fechaFinal.HasValue)
            {
                fechaFinal = DateTime.Now;
            }

            // Runs after the end-date default. A start in the future with no end therefore
            // collapses to the current moment.
            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal.Value;
            }

            Guid temp =empleadoID != null? empleadoID.EmpleadoID: Guid.Empty;
            Guid temp2 =clienteID != null? clienteID.ClienteID: Guid.Empty;
            // Uses the same argument order as the till-aware overload, with 0 in the till slot.
            return SPs.GetTickets(0, temp, temp2, fechaInicial, fechaFinal.Value);
        }

        public List<TicketRow> GetTickets(CajaRowKey caja, EmpleadoRowKey empleadoID, ClienteRowKey clienteID, DateTime fechaInicial, DateTime? fechaFinal)
        {
            if (!fechaFinal.HasValue)
            {
                fechaFinal = DateTime.Now;
            }

            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal.Value;
            }

            Guid temp = empleadoID != null ? empleadoID.EmpleadoID : Guid.Empty;
            Guid temp2 = clienteID != null ? clienteID.ClienteID : Guid.Empty;
            // A null till becomes 0, the same value the first GetTickets overload always sends.
            return SPs.GetTickets(caja == null? 0: caja.CajaID, temp, temp2, fechaInicial, fechaFinal.Value);
        }

        /// <summary>
        /// Normalises dates and keys exactly as GetTickets does; only the query called differs.
        /// </summary>
        public List<TicketRow> GetTicketsNoFacturados(CajaRowKey caja, EmpleadoRowKey empleadoID, ClienteRowKey clienteID, DateTime fechaInicial, DateTime? fechaFinal)
        {
            if (!fechaFinal.HasValue)
            {
                fechaFinal = DateTime.Now;
            }

            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal.Value;
            }

            Guid temp = empleadoID != null ? empleadoID.EmpleadoID : Guid.Empty;
            Guid temp2 = clienteID != null ? clienteID.ClienteID : Guid.Empty;
            return SPs.GetTicketsNoFacturados(caja == null ? 0 : caja.CajaID, temp, temp2, fechaInicial, fechaFinal.Value);
        }

        public List<CajaEmpleadoStat> GetCajaEmpleadoStat(CajaRowKey cajaID, DateTime fechaInicial, DateTime? fechaFinal)
        {
            // Builds an explicit Guid.Empty employee key and delegates, so the query gets the same
            // employee value the other overload substitutes for a null employee.
            EmpleadoRowKey empleadoID = new EmpleadoRowKey { EmpleadoID = Guid.Empty };
            return GetCajaEmpleadoStat(empleadoID, cajaID, fechaInicial, fechaFinal);
        }

        public List<CajaEmpleadoStat> GetCajaEmpleadoStat(EmpleadoRowKey empleadoID, CajaRowKey caja, DateTime fechaInicial, DateTime? fechaFinal)
        {
            // A null till becomes a default-constructed key, and its CajaID is forwarded as it is.
            if (caja == null)
            {
                caja = new CajaRowKey();
            }
            if (!fechaFinal.HasValue)
            {
                fechaFinal = DateTime.Now;
            }

            // The defaults touch separate arguments, so their order does not matter; only this
            // clamp must come after the end-date default.
            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal.Value;
            }

            if (empleadoID == null)
            {
                empleadoID = new EmpleadoRowKey { EmpleadoID = Guid.Empty };
            }
            return SPs.GetCajaEmpleadoStat(empleadoID.EmpleadoID, caja.CajaID, fechaInicial, fechaFinal.Value);
        }

        public List<VentaProductoHistory> GetVentasProductos(DateTime fechaInicial, DateTime? fechaFinal)
        {
            if (!fechaFinal.HasValue)
            {
                fechaFinal = DateTime.Now;
            }

            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal.Value;
            }

            // The end is forwarded as DateTime?, but by this point it always holds a value.
            return SPs.GetVentasProductos(fechaInicial, fechaFinal);
        }

        public List<VentaProductoHistoryDate> GetVentasProductoByProductoID(long? productoID, Guid? empleadoID, DateTime fechaInicial, DateTime? fechaFinal)
        {
            if (!fechaFinal.HasValue)
            {
                fechaFinal = DateTime.Now;
            }

            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal.Value;
            }

            return SPs.GetVentasProductoByProductoID(productoID, empleadoID, fechaInicial, fechaFinal);
        }

        /// <summary>
        /// Returns one total over the same normalised range and optional product and employee
        /// filters that GetVentasProductoByProductoID uses.
        /// </summary>
        public decimal GetTotalVentasProductoByProductoID(long? productoID, Guid? empleadoID, DateTime fechaInicial, DateTime? fechaFinal)
        {
            if (!fechaFinal.HasValue)
            {
                fechaFinal = DateTime.Now;
            }

            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal.Value;
            }

            return SPs.GetTotalVentasProductoByProductoID(productoID, empleadoID, fechaInicial, fechaFinal);
        }

        public List<VentaServicioHistory> GetVentasServicios(DateTime fechaInicial, DateTime? fechaFinal)
        {
            if (!fechaFinal.HasValue)
            {
                fechaFinal = DateTime.Now;
            }

            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal.Value;
            }

            return SPs.GetVentasServicios(fechaInicial, fechaFinal);
        }

        public List<VentaServicioHistoryDate> GetVentasServicioByServicioID(long? servicioID, Guid? empleadoID, DateTime fechaInicial, DateTime? fechaFinal)
        {
            if (!fechaFinal.HasValue)
            {
                fechaFinal = DateTime.Now;
            }

            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal.Value;
            }

            return SPs.GetVentasServicioByServicioID(servicioID, empleadoID, fechaInicial, fechaFinal);
        }

        public List<ProduccionHistory> GetDatosProduccion(DateTime fechaInicial, DateTime? fechaFinal)
        {
            if (!fechaFinal.HasValue)
            {
                fechaFinal = DateTime.Now;
            }

            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal.Value;
            }

            return SPs.GetDatosProduccion(fechaInicial, fechaFinal);
        }

        public List<FacturacionProduccion> GetDatosFacturacion(DateTime fechaInicial, DateTime? fechaFinal)
        {
            if (!fechaFinal.HasValue)
            {
                fechaFinal = DateTime.Now;
            }

            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal.Value;
            }

            return SPs.GetDatosFacturacion(fechaInicial, fechaFinal);
        }

        /// <summary>
        /// The stock reports take no parameters and return the query results directly.
        /// </summary>
        public List<StockProducto> GetStockProductos()
        {
            return SPs.GetStockProducto();
        }

        public List<StockProducto> GetStockMinProductos()
        {
            return SPs.GetStockMinProducto();
        }

        public List<StockProductoProveedor> GetStockProductosProveedor()
        {
            return SPs.GetStockProductoProveedor();
        }

        public List<StockProducto> GetStockProductosInactivos()
        {
            return SPs.GetStockProductoInactivo();
        }

        public List<ServicioRealizadoClienteHistory> GetServiciosRealizadosCliente(ClienteRowKey clienteID, DateTime fechaInicial, DateTime fechaFinal)
        {
            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal;
            }
           
            // Delegates with new department, category and class keys, like the sales overloads.
            return GetServiciosRealizadosCliente(clienteID, fechaInicial, fechaFinal, new DepartamentoRowKey(), new CategoriaRowKey(), new ClaseRowKey());
        }

        public List<ServicioRealizadoClienteHistory> GetServiciosRealizadosCliente(ClienteRowKey clienteID, DateTime fechaInicial, DateTime fechaFinal, DepartamentoRowKey departamento, CategoriaRowKey categoria, ClaseRowKey clase)
        {
            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal;
            }
            // A null client becomes Guid.Empty. The filter keys are dereferenced and must not be
            // null.
            return SPs.GetServiciosRealizadosCliente(clienteID == null ? Guid.Empty : clienteID.ClienteID, fechaInicial, fechaFinal, departamento.DepartamentoID, categoria.CategoriaID, clase.ClaseID);
        }

        public List<CantidadVentasProductosServiciosClienteHistory> GetCantVentasProdServCliente(ClienteRowKey clienteID, DateTime fechaInicial, DateTime fechaFinal, bool prodOrServ)
        {
            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal;
            }
            return GetCantVentasProdServCliente(clienteID, fechaInicial, fechaFinal, new DepartamentoRowKey(), new CategoriaRowKey(), new ClaseRowKey(), prodOrServ);
        }

        public List<CantidadVentasProductosServiciosClienteHistory> GetCantVentasProdServCliente(ClienteRowKey clienteID, DateTime fechaInicial, DateTime fechaFinal, DepartamentoRowKey departamento, CategoriaRowKey categoria, ClaseRowKey clase, bool prodOrServ)
        {
            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal;
            }
            // A null client becomes Guid.Empty, and prodOrServ passes through unchanged along with
            // the three filter IDs.
            return SPs.GetCantVentasProdServCliente(clienteID == null ? Guid.Empty : clienteID.ClienteID, fechaInicial, fechaFinal, departamento.DepartamentoID, categoria.CategoriaID, clase.ClaseID, prodOrServ);
        }

        public List<VentaBonoHistory> GetVentasBonos(DateTime fechaInicial, DateTime? fechaFinal)
        {
            if (!fechaFinal.HasValue)
            {
                fechaFinal = DateTime.Now;
            }

            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal.Value;
            }

            return SPs.GetVentasBonos(fechaInicial, fechaFinal);
        }

        /// <summary>
        /// Both dates are nullable here. With no start, the comparison below has a null operand, so
        /// the C# lifted comparison yields false and the null start is forwarded untouched.
        /// </summary>
        public List<VentaBonoHistoryDate> GetVentasBonoByBonoID(long? bonoID, Guid? empleadoID, DateTime? fechaInicial, DateTime? fechaFinal)
        {
            if (!fechaFinal.HasValue)
            {
                fechaFinal = DateTime.Now;
            }

            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal.Value;
            }

            return SPs.GetVentasBonoByBonoID(bonoID, empleadoID, fechaInicial, fechaFinal);
        }

        /// <summary>
        /// Pending vouchers and pending services take no range and come straight from the query.
        /// </summary>
        public List<BonoPendiente> GetBonosPendientes()
        {
            return SPs.GetBonosPendientes();
        }

        public List<ServicioPendiente> GetServiciosPendientes()
        {
            return SPs.GetServiciosPendientes();
        }

        /// <summary>
        /// The ticket key must be non-null, because its TicketID selects the payment rows.
        /// </summary>
        public List<TicketPagoRow> GetPagosTicket(TicketRowKey ticketKey)
        {
            return SPs.GetTicketPagoByTicket(ticketKey.TicketID);
        }

        public List<TicketByDay> GetTicketsAgrupadosInformeByDate(DateTime fechaInicial, DateTime? fechaFinal)
        {
            if (!fechaFinal.HasValue)
            {
                fechaFinal = DateTime.Now;
            }

            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal.Value;
            }

            return SPs.GetTicketsAgrupadosInformeByDate(fechaInicial, fechaFinal);
        }

        public List<RankingVentas> GetTicketsAgrupadosByCLientByDateTotalVentas(DateTime fechaInicial, DateTime? fechaFinal)
        {
            if (!fechaFinal.HasValue)
            {
                fechaFinal = DateTime.Now;
            }

            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal.Value;
            }

            return SPs.GetTicketsAgrupadosByCLientByDateTotalVentas(fechaInicial, fechaFinal);
        }

        public List<RankingAsistencias> GetTicketsAgrupadosByCLientByDateTotalAsistenciasByDay(DateTime fechaInicial, DateTime? fechaFinal)
        {
            if (!fechaFinal.HasValue)
            {
                fechaFinal = DateTime.Now;
            }

            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal.Value;
            }

            return SPs.GetTicketsAgrupadosByCLientByDateTotalAsistenciasByDay(fechaInicial, fechaFinal);
        }

        public List<TicketHistory> GetTicketsExtensoInformeByDate(DateTime fechaInicial, DateTime? fechaFinal)
        {
            if (!fechaFinal.HasValue)
            {
                fechaFinal = DateTime.Now;
            }

            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal.Value;
            }

            return SPs.GetTicketsExtensoInformeByDate(fechaInicial, fechaFinal);
        }

        /// <summary>
        /// Handles a null start the same way as GetVentasBonoByBonoID: it skips the clamp and is
        /// forwarded as null.
        /// </summary>
        public List<EstadisticasVenta> GetEstadisticasDeVentaByDate(DateTime? fechaInicial, DateTime? fechaFinal)
        {
            if (!fechaFinal.HasValue)
            {
                fechaFinal = DateTime.Now;
            }

            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal.Value;
            }

            return SPs.GetEstadisticasDeVentaByDate(fechaInicial, fechaFinal);
        }

        /// <summary>
        /// Uses the same date handling as GetEstadisticasDeVentaByDate, with a nullable start and
        /// an end that defaults to now.
        /// </summary>
        public List<PrevisionVentasInforme> GetPrevisionVentasByAppointments(DateTime? fechaInicial, DateTime? fechaFinal)
        {
            if (!fechaFinal.HasValue)
            {
                fechaFinal = DateTime.Now;
            }

            if (fechaFinal < fechaInicial)
            {
                fechaInicial = fechaFinal.Value;
            }

            return SPs.GetPrevisionVentasByAppointments(fechaInicial, fechaFinal);
        }

        /// <summary>
        /// The points query needs the ticket's client as well as its ID, so the ticket row is
        /// loaded before the query runs.
        /// </summary>
        public double GetPointsFromTicket(TicketRowKey ticketKey)
        {
            TicketRow temp = new TicketRow();
            // The result is read from temp afterwards, so this code relies on Get to fill the row
            // it is given; temp must exist before the call.
            TicketRowDAL.Get(ticketKey, temp);

            // The ticket ID comes from the key and the client from the loaded row, so this line
            // must run after the load.
            return (SPs.GetPointsFromTicket(ticketKey.TicketID, temp.ClienteID));           
        }
    }  
}
