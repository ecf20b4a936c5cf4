/*
 * Runs parameterised SQL text commands through DatabaseObj.Current and maps the results into
 * entity objects, one static method per query. Each reader method follows the same path: build the
 * command, bind its parameters, read each row and map its columns by ordinal position into a new
 * object, then return the filled list. Because columns are read by index, the column order in each
 * SELECT must match the reader indexes below it. The cash-register methods share one rule: a
 * register id of zero is replaced by the id from GetCajaID before the query runs. No state is kept
 * between calls, and every reader is closed by its using block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using ixsaNex.Pridabex.Biz.Data;
using ixsaNex.Pridabex.Data.Entities;
using System.Data;
using System.Data.Common;
namespace ixsaNex.Pridabex.DalCompact
{
    sealed partial class SPs
    {
        /// <summary>
        /// Lists cash-drawer openings at or after the given moment, oldest first, with the opening
        /// type's name and the employee's name. The inner join drops openings whose type row is
        /// missing, while the left join keeps openings with no employee. DISTINCT collapses rows
        /// that match in time, type and both name parts.
        /// </summary>
        public static List<CajaHistoricoApertura> GetUltimoHistoricoAperturaCaja(DateTime from)
        {
            var returnList = new List<CajaHistoricoApertura>();

            DbCommand comm = DatabaseObj.Current.GetSqlStringCommand(@"SELECT DISTINCT aperturaCajonHistorico.fechaHora, aperturaCajonTipo.nombre, empleado.nombre, empleado.apellidos 
                        FROM aperturaCajonHistorico 
                        JOIN aperturaCajonTipo ON aperturaCajonHistorico.aperturaCajonTipoID = aperturaCajonTipo.AperturaCajonTipoID 
                        LEFT JOIN empleado ON aperturaCajonHistorico.empleadoID = empleado.empleadoID 
                        WHERE aperturaCajonHistorico.fechaHora >= @inicio 
                        ORDER BY aperturaCajonHistorico.fechaHora");
            // The bound value is inclusive because the filter uses >=, so an opening at exactly
            // this moment is returned.
            DatabaseObj.Current.AddInParameter(comm, "@inicio", DbType.DateTime, from);

            using (IDataReader dataReader = DatabaseObj.Current.ExecuteReader(comm))
            {
                while (dataReader.Read())
                {
                    CajaHistoricoApertura apertura = new CajaHistoricoApertura();
                    apertura.FechaMov = dataReader.GetDateTime(0);
                    apertura.Descripcion = dataReader.GetString(1);
                    // Missing name parts become empty strings, so the name is always first name, a
                    // space, then surname. With no employee the result is a single space. With
                    // only a first name such as Ana, the result is "Ana " with a trailing space.
                    apertura.Empleado = !dataReader.IsDBNull(2) ? dataReader.GetString(2) : "";
                    apertura.Empleado += " " + (!dataReader.IsDBNull(3) ? dataReader.GetString(3) : "");
                    
                    returnList.Add(apertura);
                }
            }

            return returnList;
        }

        /// <summary>
        /// Returns the register sessions whose closing time falls between the two dates, newest
        /// opening first. A null or zero cajaID means the id is taken from GetCajaID instead.
        /// </summary>
        public static List<CajaHistoricoRow> GetHistoricoCajaByDate(int? cajaID, DateTime fechaInicial, DateTime fechaFinal)
        {
            List<CajaHistoricoRow> returnList = new List<CajaHistoricoRow>();
            int _cajaID = 0;
            if ((!cajaID.HasValue) || (cajaID.Value == 0))
            {
                // GetCajaID fills the local id through its out parameter, and that id is used in
                // the WHERE clause instead of the caller's value.
                GetCajaID(out _cajaID);
            }
            else
            {
                _cajaID = cajaID.Value;
            }
            // SELECT * is read by position from 0 to 14, so the cajaHistorico column order must
            // match the initializer below. BETWEEN includes both ends. A session with a null
            // fechaCierre never satisfies BETWEEN, so sessions that are still open are not
            // returned.
            DbCommand comm = DatabaseObj.Current.GetSqlStringCommand(@"SELECT * FROM cajaHistorico WHERE cajaHistorico.cajaID = @cajaID AND fechaCierre BETWEEN @fechaInicial AND @fechaFinal  ORDER BY cajaHistorico.fechaInicio DESC");
            DatabaseObj.Current.AddInParameter(comm, "@cajaID", DbType.Int32, _cajaID);
            DatabaseObj.Current.AddInParameter(comm, "@fechaInicial", DbType.DateTime, fechaInicial);
            DatabaseObj.Current.AddInParameter(comm, "@fechaFinal", DbType.DateTime, fechaFinal);
            using (IDataReader dataReader = DatabaseObj.Current.ExecuteReader(comm))
            {
                while (dataReader.Read())
                {
                    // Only the session id, register id, opening employee, opening time and opening
                    // float are read without a null check. Every closing figure is mapped to null
                    // when the column is NULL.
                    CajaHistoricoRow item = new CajaHistoricoRow()
                    {
                        CajaHistoricoID = dataReader.GetInt32(0),
                        CajaID = dataReader.GetInt32(1),
                        EmpleadoInicioID = dataReader.GetGuid(2),
                        FechaInicio = dataReader.GetDateTime(3),
                        FondoCajaInicio = dataReader.GetDecimal(4),
                        FechaCierre = dataReader.IsDBNull(5) ? default(DateTime?) : dataReader.GetDateTime(5),
						EmpleadoCierreID = dataReader.IsDBNull(6) ? default(Guid?) : dataReader.GetGuid(6),
						TotalVentas = dataReader.IsDBNull(7) ? default(decimal?) : dataReader.GetDecimal(7),
						TotalTarjeta = dataReader.IsDBNull(8) ? default(decimal?) : dataReader.GetDecimal(8),
						TotalEfectivo = dataReader.IsDBNull(9) ? default(decimal?) : dataReader.GetDecimal(9),
						TotalSaldos = dataReader.IsDBNull(10) ? default(decimal?) : dataReader.GetDecimal(10),
						TotalCaja = dataReader.IsDBNull(11) ? default(decimal?) : dataReader.GetDecimal(11),
						FondoCajaCierre = dataReader.IsDBNull(12) ? default(decimal?) : dataReader.GetDecimal(12),
						TotalInvitaciones = dataReader.IsDBNull(13) ? default(decimal?) : dataReader.GetDecimal(13),
						TotalPuntos = dataReader.IsDBNull(14) ? default(decimal?) : dataReader.GetDecimal(14),
                    };
                    returnList.Add(item);
                }
            }
            return returnList;
        }

        /// <summary>
        /// Totals the register's cash movements in the date range that have no conversion factor,
        /// one row for each value of the concept's ingreso flag. The result usually has at most two
        /// rows, one for money in and one for money out, and is empty when no movement matches.
        /// </summary>
        public static List<Movimiento> GetIngresosYSalidasCajaByFecha(int cajaID, DateTime fechaInicial, DateTime fechaFinal)
        {
            List<Movimiento> returnList = new List<Movimiento>();
            if ((cajaID == 0) || (cajaID.Equals(null)))
            {
                // A zero cajaID is overwritten with the id from GetCajaID before the parameters
                // are bound, so the query uses that id.
                GetCajaID(out cajaID);
            }
            // The factorconversion IS NULL filter keeps this sum apart from the second-currency
            // movements read by the next method. A movement with a factor is never counted here.
            DbCommand comm = DatabaseObj.Current.GetSqlStringCommand(@"SELECT Sum(cajaMovimiento.importe) as importe,cajaMovimientoConcepto.ingreso FROM CajaMovimiento inner join CajaMovimientoConcepto on CajaMovimientoConcepto.cajaMovimientoConceptoID = CajaMovimiento.cajaMovimientoConceptoID WHERE cajaMovimiento.cajaID = @cajaID AND fecha BETWEEN @fechaInicial AND @fechaFinal AND cajaMovimiento.factorconversion IS NULL GROUP BY (cajaMovimientoConcepto.ingreso)");
            DatabaseObj.Current.AddInParameter(comm, "@cajaID", DbType.Int32, cajaID);
            DatabaseObj.Current.AddInParameter(comm, "@fechaInicial", DbType.DateTime, fechaInicial);
            DatabaseObj.Current.AddInParameter(comm, "@fechaFinal", DbType.DateTime, fechaFinal);
            using (IDataReader dataReader = DatabaseObj.Current.ExecuteReader(comm))
            {
                while (dataReader.Read())
                {
                    Movimiento item = new Movimiento()
                    {
                        Importe = dataReader.IsDBNull(0) ? default(decimal?) : dataReader.GetDecimal(0),
                        Ingreso = dataReader.GetBoolean(1)
                    };
                    returnList.Add(item);
                }
            }
            return returnList;
        }

        /// <summary>
        /// Does the same as the method above, but only for movements that carry a conversion
        /// factor. It groups by both direction and factor, so each distinct factor gets its own
        /// row. For example, inflows of 10 and 5 at factor 1.1 and an inflow of 3 at factor 1.2
        /// give two rows: (15, true, 1.1) and (3, true, 1.2). The sums use the stored importe and
        /// are not multiplied by the factor.
        /// </summary>
        public static List<Movimiento> GetIngresosYSalidasCajaByFechaSegundaMoneda(int cajaID, DateTime fechaInicial, DateTime fechaFinal)
        {
            List<Movimiento> returnList = new List<Movimiento>();
            if ((cajaID == 0) || (cajaID.Equals(null)))
            {
                GetCajaID(out cajaID);
            }
            DbCommand comm = DatabaseObj.Current.GetSqlStringCommand(@"SELECT Sum(cajaMovimiento.importe) as importe,cajaMovimientoConcepto.ingreso, cajaMovimiento.factorconversion FROM CajaMovimiento inner join CajaMovimientoConcepto on CajaMovimientoConcepto.cajaMovimientoConceptoID = CajaMovimiento.cajaMovimientoConceptoID WHERE cajaMovimiento.cajaID = @cajaID AND fecha BETWEEN @fechaInicial AND @fechaFinal AND cajaMovimiento.factorconversion IS NOT NULL GROUP BY cajaMovimientoConcepto.ingreso, cajaMovimiento.factorconversion");
            DatabaseObj.Current.AddInParameter(comm, "@cajaID", DbType.Int32, cajaID);
            DatabaseObj.Current.AddInParameter(comm, "@fechaInicial", DbType.DateTime, fechaInicial);
            DatabaseObj.Current.AddInParameter(comm, "@fechaFinal", DbType.DateTime, fechaFinal);
            using (IDataReader dataReader = DatabaseObj.Current.ExecuteReader(comm))
            {
                while (dataReader.Read())
                {
                    Movimiento item = new Movimiento()
                    {
                        Importe = dataReader.IsDBNull(0) ? default(decimal?) : dataReader.GetDecimal(0),
                        Ingreso = dataReader.GetBoolean(1),
                        FactorConversion = dataReader.IsDBNull(2) ? default(decimal?) : dataReader.GetDecimal(2)
                    };
                    returnList.Add(item);
                }
            }
            return returnList;
        }
        /// <summary>
        /// Sums payment amounts and change per payment type for closed, non-cancelled tickets of
        /// the register whose ticket time is within the range, with both ends included.
        /// </summary>
        public static List<HistorialCaja> GetCajaHistorico(int cajaID, DateTime fechaInicial, DateTime fechaFinal)
        {
            List<HistorialCaja> returnList = new List<HistorialCaja>();
            if ((cajaID == 0) || (cajaID.Equals(null)))
            {
                GetCajaID(out cajaID);
            }
            // The inner query tags each payment with tipo. For payment type 1, a negative amount
            // gets -1, a positive amount gets 1 and zero gets 0. Every other type gets 0. Grouping
            // by tipo as well as pagoTipoID splits type 1 by sign, but tipo is not selected. The
            // caller can therefore see several rows with PagoTipoID 1. For example, type 1
            // payments of 50, 30 and -20 produce the rows (1, 80) and (1, -20).
            DbCommand comm = DatabaseObj.Current.GetSqlStringCommand(@"SELECT 
	                    T.pagoTipoID,
	                    SUM(T.importe) as total, 
	                    SUM(T.cambio) as cambio
                    FROM 
	                    (
		                    SELECT 
			                    PagoTipo.pagoTipoID,
			                    CASE 
				                    WHEN PagoTipo.pagoTipoID = 1 AND TicketPago.importe < 0 THEN -1
				                    WHEN PagoTipo.pagoTipoID = 1 AND TicketPago.importe > 0 THEN 1
				                    ELSE 0
			                    END tipo,
			                    TicketPago.importe, 
			                    TicketPago.cambio
		                    FROM 
			                    Ticket inner join 
			                    TicketPago on TicketPago.ticketID = Ticket.ticketID inner join 
			                    PagoTipo on PagoTipo.pagoTipoID = TicketPago.pagoTipoID 
		                    WHERE 
			                    Ticket.cajaID = @cajaID AND 
			                    Ticket.cerrado = 1 AND 
			                    Ticket.cancelado = 0 AND 
			                    Ticket.fechaHora BETWEEN @fechaInicial AND @fechaFinal 	
	                    ) AS T
                    GROUP BY 
	                    T.tipo,
	                    T.pagoTipoID");
            DatabaseObj.Current.AddInParameter(comm, "@cajaID", DbType.Int32, cajaID);
            DatabaseObj.Current.AddInParameter(comm, "@fechaInicial", DbType.DateTime, fechaInicial);
            DatabaseObj.Current.AddInParameter(comm, "@fechaFinal", DbType.DateTime, fechaFinal);
            using (IDataReader dataReader = DatabaseObj.Current.ExecuteReader(comm))
            {
                while (dataReader.Read())
                {
                    HistorialCaja item = new HistorialCaja()
                    {
                        PagoTipoID = dataReader.GetInt32(0),
                        Total = dataReader.IsDBNull(1) ? default(decimal?) : dataReader.GetDecimal(1),
                        Cambio = dataReader.IsDBNull(2) ? default(decimal?) : dataReader.GetDecimal(2)
                    };
                    returnList.Add(item);
                }
            }
            return returnList;
        }
        /// <summary>
        /// Lists every product linked to the supplier, with the link's reference and the product's
        /// brand, name, price and stock. The inner join leaves out links whose product row is
        /// missing.
        /// </summary>
        public static List<ProveedorProducto> GetProductoByProveedor(Guid proveedorID)
        {
            var returnList = new List<ProveedorProducto>();
            // COALESCE prefers the supplier-specific cost and falls back to the product's own
            // cost. For example, a link cost of NULL and a product cost of 4.50 give 4.50. Coste
            // is null only when both are NULL.
            DbCommand comm = DatabaseObj.Current.GetSqlStringCommand(@"SELECT ProveedorProducto.proveedorProductoID, ProveedorProducto.referencia, ProveedorProducto.proveedorID, Producto.productoID, Producto.marcaID, Producto.Nombre, COALESCE(ProveedorProducto.Coste, Producto.Coste) AS Coste, Producto.Pvp, Producto.Stock 
                    FROM Producto inner join ProveedorProducto on ProveedorProducto.productoID = Producto.productoID
                    WHERE ProveedorProducto.proveedorID = @proveedorID");
            DatabaseObj.Current.AddInParameter(comm, "@proveedorID", DbType.Guid, proveedorID);
            using (IDataReader dataReader = DatabaseObj.Current.ExecuteReader(comm))
            {
                while (dataReader.Read())
                {
                    ProveedorProducto item = new ProveedorProducto()
                    {
                        ProveedorProductoID = dataReader.GetInt32(0),
                        Referencia = dataReader.GetString(1),
                        ProveedorID = dataReader.GetGuid(2),
                        ProductoID = dataReader.GetInt64(3),
                        MarcaID = dataReader.GetGuid(4),
                        Nombre = dataReader.GetString(5),
                        Coste = dataReader.IsDBNull(6) ? default(decimal?) : dataReader.GetDecimal(6),
                        Pvp = dataReader.GetDecimal(7),
                        Stock = dataReader.IsDBNull(8) ? default(double?) : dataReader.GetDouble(8),
                    };
                    returnList.Add(item);
                }
            }
            return returnList;
        }

        /// <summary>
        /// Removes every product link of the supplier in one statement. Product rows are not
        /// touched. When the supplier has no links, no row is affected and the call still completes
        /// without an error.
        /// </summary>
        public static void DeleteProveedorProductoByProveedor(Guid proveedorID)
        {
						DbCommand comm = DatabaseObj.Current.GetSqlStringCommand("DELETE FROM ProveedorProducto WHERE proveedorID = @proveedorID");
            DatabaseObj.Current.AddInParameter(comm, "@proveedorID", DbType.Guid, proveedorID);
            DatabaseObj.Current.ExecuteNonQuery(comm);
        }

        /// <summary>
        /// Reads the same columns and mapping as GetProductoByProveedor, optionally narrowed to a
        /// single product.
        /// </summary>
        public static List<ProveedorProducto> GetProveedorProductoByProductoID(Guid proveedorID, long? productoID)
        {
            var returnList = new List<ProveedorProducto>();
            // If @productoID reaches the database as NULL, COALESCE turns the product condition
            // into the column compared with itself. That matches every row with a non-null
            // productoID, so all of the supplier's links are returned. Otherwise only the given
            // product's link rows come back.
            DbCommand comm = DatabaseObj.Current.GetSqlStringCommand(@"SELECT ProveedorProducto.proveedorProductoID, ProveedorProducto.referencia, ProveedorProducto.proveedorID, Producto.productoID, Producto.marcaID, Producto.Nombre, COALESCE(ProveedorProducto.Coste, Producto.Coste) AS Coste, Producto.pvp, Producto.Stock 
                                    FROM Producto inner join ProveedorProducto on ProveedorProducto.productoID = Producto.productoID 
                                    WHERE ProveedorProducto.productoID = COALESCE(@productoID, ProveedorProducto.productoID) AND ProveedorProducto.proveedorID = @proveedorID");
            DatabaseObj.Current.AddInParameter(comm, "@productoID", DbType.Int64, productoID);
            DatabaseObj.Current.AddInParameter(comm, "@proveedorID", DbType.Guid, proveedorID);
            using (IDataReader dataReader = DatabaseObj.Current.ExecuteReader(comm))
            {
                while (dataReader.Read())
                {
                    ProveedorProducto item = new ProveedorProducto()
                    {
                                    ProveedorProductoID = dataReader.GetInt32(0),
                                    Referencia = dataReader.GetString(1),
                                    ProveedorID = dataReader.GetGuid(2),
                                    ProductoID = dataReader.GetInt64(3),
                                    MarcaID = dataReader.GetGuid(4),
                                    Nombre = dataReader.GetString(5),
                                    Coste = dataReader.IsDBNull(6) ? default(decimal?) : dataReader.GetDecimal(6),
                                    Pvp = dataReader.GetDecimal(7),
                                    Stock = dataReader.IsDBNull(8) ? default(double?) : dataReader.GetDouble(8),
                    };
                    returnList.Add(item);
                }
            }
            return returnList;
        }

        /// <summary>
        /// Lists the supplier's purchase entries whose estado is 2, newest date first. Only the
        /// discount column is allowed to be NULL. The invoice number, taxable base, tax and total
        /// are read without a null check.
        /// </summary>
        public static List<ProveedorCompra> GetComprasByProveedor(Guid proveedorID)
        {
            var returnList = new List<ProveedorCompra>();
            DbCommand comm = DatabaseObj.Current.GetSqlStringCommand(" SELECT  pedidoEntradaID, fecha,numFactura,descuento,baseImponible,totalImpuesto,total FROM PedidoProveedorEntrada WHERE estado = 2 AND proveedorID = @proveedorID ORDER BY fecha DESC");

            DatabaseObj.Current.AddInParameter(comm, "@proveedorID", DbType.Guid, proveedorID);
            using (IDataReader dataReader = DatabaseObj.Current.ExecuteReader(comm))
            {
                while (dataReader.Read())
                {
                    ProveedorCompra item = new ProveedorCompra();
                    item.PedidoEntradaID = dataReader.GetInt32(0);
                    item.Fecha = dataReader.GetDateTime(1);
                    item.NumFactura = dataReader.GetString(2);
                    // A NULL discount is kept as null rather than zero, so the caller can tell "no
                    // discount recorded" apart from a discount of 0.
                    if (!dataReader.IsDBNull(3))
                        item.Descuento = dataReader.GetDouble(3);
                    else
                        item.Descuento = null;
                    item.BaseImponible = dataReader.GetDecimal(4);
                    item.TotalImpuesto = dataReader.GetDecimal(5);
                    item.Total = dataReader.GetDecimal(6);
                    returnList.Add(item);
                }
            }
            return returnList;
        }

        /// <summary>
        /// Returns the suppliers linked to the product, skipping those marked eliminado. There is
        /// no DISTINCT, so a supplier with two link rows for the same product appears twice.
        /// </summary>
        public static List<ProveedorRow> GetProveedorByProducto(long productoID)
        {
            var returnList = new List<ProveedorRow>();

            DbCommand comm = DatabaseObj.Current.GetSqlStringCommand("SELECT Proveedor.proveedorID, nombre, contacto, cif FROM Proveedor inner join ProveedorProducto on ProveedorProducto.proveedorID = Proveedor.proveedorID WHERE ProveedorProducto.productoID = @productoID AND Proveedor.eliminado = 0");
            DatabaseObj.Current.AddInParameter(comm, "@productoID", DbType.Int64, productoID);
            using (IDataReader dataReader = DatabaseObj.Current.ExecuteReader(comm))
            {
                while (dataReader.Read())
                {
                    // The name, contact and cif columns are read with GetString and no null check,
                    // so each of them must hold a value in every returned row.
                    ProveedorRow item = new ProveedorRow();
                    item.ProveedorID = dataReader.GetGuid(0);
                    item.Nombre = dataReader.GetString(1);
                    item.Contacto = dataReader.GetString(2);
                    item.Cif = dataReader.GetString(3);
                    returnList.Add(item);
                }
            }
            return returnList;
        }
        /// <summary>
        /// Builds the client's technical sheet: one row for every concept whose automatico flag is
        /// 'True', ordered by concept id, with the client's value where one exists. The left join
        /// keeps concepts the client has no value for; their record id, client id and value come
        /// back NULL and are mapped to null. If a client has two values for one concept, that
        /// concept appears twice.
        /// </summary>
        public static List<Ficha> GetClienteFichaTecnicoByCliente(Guid? clienteID)
        {
            var returnList = new List<Ficha>();
            DbCommand comm = DatabaseObj.Current.GetSqlStringCommand(@"SELECT t.clienteFichaTecnicoID,t.clienteID,FichaTecnicoConcepto.fichaTecnicoConceptoID,FichaTecnicoConcepto.nombre as concepto,t.valor FROM FichaTecnicoConcepto left outer join (SELECT ClienteFichaTecnico.clienteFichaTecnicoID,	ClienteFichaTecnico.clienteID,ClienteFichaTecnico.fichaTecnicoConceptoID,	ClienteFichaTecnico.valor FROM ClienteFichaTecnico	WHERE ClienteFichaTecnico.clienteID = @clienteID)t on t.fichaTecnicoConceptoID = FichaTecnicoConcepto.fichaTecnicoConceptoID WHERE fichaTecnicoConcepto.automatico = 'True' ORDER BY fichaTecnicoConceptoID");
            // A missing clienteID is bound as DBNull. The equality in the subquery is never true
            // against NULL, so the sheet then lists every automatic concept with empty values.
            DatabaseObj.Current.AddInParameter(comm, "@clienteID", DbType.Guid, !clienteID.HasValue ? DBNull.Value : (object)clienteID.Value);
            using (IDataReader dataReader = DatabaseObj.Current.ExecuteReader(comm))
            {
                while (dataReader.Read())
                {
                    Ficha item = new Ficha();
                    if (!(dataReader.IsDBNull(0)))
                        item.ClienteFichaTecnicoID = dataReader.GetInt32(0);
                    else
                        item.ClienteFichaTecnicoID = null;
                    if (!(dataReader.IsDBNull(1)))
                        item.ClienteID = dataReader.GetGuid(1);
                    else
                        item.ClienteID = null;
                    // The concept id and name come from FichaTecnicoConcepto, the left side of the
                    // join, so they are present in every row and are read without a null check.
                    item.FichaTecnicoConceptoID = dataReader.GetInt32(2);
                    item.Concepto = dataReader.GetString(3);
                    if (!(dataReader.IsDBNull(4)))
                        item.Valor = dataReader.GetString(4);
                    else
                        item.Valor = null;
                    returnList.Add(item);
                }
            }
            return returnList;
        }
    }


}
