/*
 * Manages supplier purchasing: suppliers, purchase orders and goods-received notes with their
 * lines, plus searches and date-ranged histories per supplier. Orders and notes are inserted with
 * zero totals and state 1. Their totals are only filled in later, when UpdatePedidoTotales
 * (through Send or Cancel), ClonePedidoProveedor or AceptPedidoProveedorEntrada walk the lines and
 * recompute subtotal, tax and total with the same per-line formula. Those multi-step writes run
 * inside a TransactionScope, so line updates, stock changes and the header update commit together
 * or not at all. Reads go through the DalCompact DAL classes and SPs, with each header's lines
 * fetched by a separate query.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Transactions;
using ixsaNex.Pridabex.Data.Entities;
using ixsaNex.Pridabex.Biz.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace ixsaNex.Pridabex.Biz
{
	public class CompraService: CommonService, ICompra
	{
		/// <summary>
		/// Creates a draft order header; the key is read back from the row after Insert, so Insert
		/// must fill PedidoProveedorID.
		/// </summary>
		public void AddPedidoProveedor(PedidoProveedorRow pedidoProveedor,
			out PedidoProveedorRowKey pedidoProveedorKey)
		{
		    // Only an unset date (DateTime.MinValue) is replaced, so a caller-supplied date is
		    // kept.
		    if (pedidoProveedor.Fecha == DateTime.MinValue) pedidoProveedor.Fecha = DateTime.Now;
		    // Totals start at zero because nothing here sums the lines; they are computed when the
		    // order is sent, cancelled or cloned.
		    pedidoProveedor.BaseImponible = pedidoProveedor.Total = pedidoProveedor.TotalImpuesto = 0;
		    pedidoProveedor.Estado = 1;
			ixsaNex.Pridabex.DalCompact.PedidoProveedorRowDAL.Insert(pedidoProveedor);
			pedidoProveedorKey = new PedidoProveedorRowKey {PedidoProveedorID = pedidoProveedor.PedidoProveedorID};
		}

		/// <summary>
		/// Inserting a line does not touch the header totals, which stay stale until
		/// UpdatePedidoTotales runs.
		/// </summary>
		public void AddPedidoProveedorLinea(PedidoProveedorLineaRow pPLinea, out PedidoProveedorLineaRowKey pPLineaKey)
		{
			ixsaNex.Pridabex.DalCompact.PedidoProveedorLineaRowDAL.Insert(pPLinea);
			pPLineaKey = new PedidoProveedorLineaRowKey
				{PedidoProveedorLineaID = pPLinea.PedidoProveedorLineaID};
		}

	    public void SendPedidoProveedor(PedidoProveedorRow pedidoProveedor)
	    {
	        // Recomputes every line and the header totals, then stores state 2 in the same
	        // transaction.
	        UpdatePedidoTotales(new PedidoProveedorRowKey { PedidoProveedorID = pedidoProveedor.PedidoProveedorID }, 2);
	    }

	    public void CancelPedidoProveedor(PedidoProveedorRow pedidoProveedor)
	    {
            // Same recalculation as sending, but stores state 4.
            UpdatePedidoTotales(new PedidoProveedorRowKey { PedidoProveedorID = pedidoProveedor.PedidoProveedorID }, 4);
        }

		public void AddPedidoProveedorEntrada(PedidoProveedorEntradaRow pedidoPEntrada,
			out PedidoProveedorEntradaRowKey pedidoPEntradaKey)
		{
            pedidoPEntrada.BaseImponible = pedidoPEntrada.Total = pedidoPEntrada.TotalImpuesto = 0;
			// Unlike orders, a received note always takes the current time, overwriting any date
			// the caller set.
			pedidoPEntrada.Fecha = DateTime.Now;
			pedidoPEntrada.Estado = 1;
			ixsaNex.Pridabex.DalCompact.PedidoProveedorEntradaRowDAL.Insert(pedidoPEntrada);
			pedidoPEntradaKey = new PedidoProveedorEntradaRowKey
				{PedidoEntradaID = pedidoPEntrada.PedidoEntradaID};
		}

		public void AddPedidoProveedorEntradaLinea(PedidoProveedorEntradaLineaRow pPELinea,
			out PedidoProveedorEntradaLineaRowKey pPELineaKey)
		{
			ixsaNex.Pridabex.DalCompact.PedidoProveedorEntradaLineaRowDAL.Insert(pPELinea);
			pPELineaKey = new PedidoProveedorEntradaLineaRowKey
				{PedidoEntradaLineaID = pPELinea.PedidoEntradaLineaID};
		}

		/// <summary>
		/// Builds a new draft order for the same supplier from an existing one, re-pricing every
		/// line from the product's current cost and purchase tax. Returns an empty key if the
		/// header is never inserted.
		/// </summary>
		public PedidoProveedorRowKey ClonePedidoProveedor(PedidoProveedorRowKey key)
		{
            PedidoProveedorRowKey toret = new PedidoProveedorRowKey();

            var oldPedido = this.GetPedidoProveedor(key);
            if (oldPedido != null)
            {
                // Header and line inserts share one scope; any exception before Complete discards
                // the new order and all its lines.
                using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, new TimeSpan(0, 30, 0)))
                {
                    var newPedido = new PedidoProveedorRow();
                    newPedido.Estado = 1;
                    newPedido.ProveedorID = oldPedido.ProveedorID;
                    newPedido.Fecha = DateTime.Now;

                    // One ProductoRow and one ImpuestoRow are reused for every line, each refilled
                    // by Get on every pass.
                    var producto = new ProductoRow();
                    var impuesto = new ImpuestoRow();

                    decimal subtotal = 0;
                    decimal totalIVA = 0;
                    foreach (var line in oldPedido.Lineas)
                    {
                        ixsaNex.Pridabex.DalCompact.ProductoRowDAL.Get(new ProductoRowKey { ProductoID = line.ProductoID }, producto);
                        ixsaNex.Pridabex.DalCompact.ImpuestoRowDAL.Get(new ImpuestoRowKey { ImpuestoID = producto.ImpuestoCompraID }, impuesto);
                        // A product with no cost keeps the line's old Coste, so the clone is
                        // priced no lower than known data allows.
                        line.Coste = producto.Coste.HasValue ? producto.Coste.Value : line.Coste;
                        line.PorcIva = impuesto.PorcIVA;
                        line.PorcRE = impuesto.PorcRE;
                        var base_imp = (decimal)line.Cantidad * line.Coste;
                        // Discount is a percentage of quantity times cost, rounded per line to two
                        // decimals with banker's rounding. Example: Cantidad 3, Coste 10.00,
                        // Descuento 10 gives 30.00 - 3.00 = 27.00.
                        line.SubTotal = Math.Round(base_imp - ((base_imp * (decimal)line.Descuento) / 100), 2, MidpointRounding.ToEven);
                        subtotal += line.SubTotal;
                        var porc = ((double)line.PorcIva + line.PorcRE);
                        // Tax is the sum of both percentages applied to the rounded line subtotal
                        // and rounded again per line, so the order tax is a sum of rounded
                        // amounts. Example: 27.00 with 21 and 0 gives 5.67; a half-cent like 2.345
                        // rounds to 2.34.
                        totalIVA += Math.Round(line.SubTotal * ((decimal)porc / 100), 2, MidpointRounding.ToEven);
                    }

                    newPedido.BaseImponible = subtotal;
                    newPedido.TotalImpuesto = totalIVA;
                    newPedido.Total = subtotal + totalIVA;

                    // The header is inserted first because its generated PedidoProveedorID is
                    // needed to attach the lines below.
                    ixsaNex.Pridabex.DalCompact.PedidoProveedorRowDAL.Insert(newPedido);
                    toret.PedidoProveedorID = newPedido.PedidoProveedorID;

                    PedidoProveedorLineaRowKey pPLineaKey;

                    foreach (var line in oldPedido.Lineas)
                    {
                        // The old order's line objects are reused: their PedidoProveedorID is
                        // overwritten, and they are inserted as new rows under the new header.
                        line.PedidoProveedorID = newPedido.PedidoProveedorID;
                        this.AddPedidoProveedorLinea(line, out pPLineaKey);
                    }

                    scope.Complete();
                }
            }

            return toret;
		}

		public List<ProveedorSearchResult> SearchProveedor(string nombre, string cif, string contacto,
			string telefono, string telMovil)
		{
			// Each filter gets a trailing % so it works as a prefix pattern; a null argument
			// formats as empty and yields just %.
			nombre = string.Format("{0}%", nombre);
			cif = string.Format("{0}%", cif);
			contacto = string.Format("{0}%", contacto);
			telefono = string.Format("{0}%", telefono);
			telMovil = string.Format("{0}%", telMovil);

			return ixsaNex.Pridabex.DalCompact.SPs.SearchProveedor(nombre, cif, contacto, telefono, telMovil);
		}

		public ProveedorRow GetProveedor(ProveedorRowKey proveedorKey)
		{
			var proveedor = new ProveedorRow();
            ixsaNex.Pridabex.DalCompact.ProveedorRowDAL.Get(proveedorKey, proveedor);

			return proveedor;
		}

		public void AddProveedor(ProveedorRow proveedor, out ProveedorRowKey proveedorKey)
		{
			// A caller-supplied ID is kept; only an empty Guid gets a fresh one before Insert.
			if (proveedor.ProveedorID == Guid.Empty)
			{
				proveedor.ProveedorID = Guid.NewGuid();
			}

			proveedorKey = new ProveedorRowKey();

			try
			{
                ixsaNex.Pridabex.DalCompact.ProveedorRowDAL.Insert(proveedor);
				proveedorKey.ProveedorID = proveedor.ProveedorID;
			}
			catch (System.Data.SqlServerCe.SqlCeException ex)
			{
				// For native error 25016 the message text decides which exception is thrown.
				// "PRIMARY KEY" is checked first; the name constraint maps to
				// DuplicateMainNameConstraintException and the key constraint to
				// PrimaryKeyConstraintException. Any other message, or any other error
				// code, rethrows the original exception.
				if (ex.NativeError == 25016)
				{
					if (ex.Message.Contains("PRIMARY KEY")) throw new PrimaryKeyConstraintException();
					if (ex.Message.Contains("Constraint name = UQ_Proveedor_Nombre")) throw new DuplicateMainNameConstraintException();
					if (ex.Message.Contains("Constraint name = PK_proveedorID")) throw new PrimaryKeyConstraintException();

					throw;
				}

				throw;
			}
		}

		public List<PedidoProveedor> GetPedidoProveedor(ProveedorRowKey proveedor, DateTime? fechaInicial, DateTime? fechaFinal)
		{
			// Open ends of the range are filled with wide fixed bounds, so the stored procedure
			// always receives two concrete dates.
			if (!fechaInicial.HasValue)
			{
				fechaInicial = new DateTime(1900, 1, 1);
			}

			if (!fechaFinal.HasValue)
			{
                fechaFinal = new DateTime(2100, 1, 1);
			}

			// Checked after the defaults, so a lone start date later than 2100-01-01 still fails
			// here.
			if (fechaInicial > fechaFinal)
			{
				throw new ArgumentException("La fecha inicial es posterior a la final");
			}

			// Runs one extra query per header to load its lines, so cost grows with the number of
			// orders in range.
			return (from pedido in ixsaNex.Pridabex.DalCompact.SPs.GetPedidoByProveedorYFecha(proveedor.ProveedorID, fechaInicial.Value, fechaFinal.Value)
					select new PedidoProveedor {
												   BaseImponible = pedido.BaseImponible,
												   PedidoProveedorID = pedido.PedidoProveedorID,
												   Estado = pedido.Estado,
												   Fecha = pedido.Fecha,
												   ProveedorID = pedido.ProveedorID,
												   Total = pedido.Total,
												   TotalImpuesto = pedido.TotalImpuesto,
												   Lineas = ixsaNex.Pridabex.DalCompact.SPs.GetPedidoLineaByPedido(pedido.PedidoProveedorID),
											   }).ToList();
		}

		/// <summary>
		/// The history queries in this group require both dates and reject only a start later than
		/// the end; equal dates pass through.
		/// </summary>
		public List<PedidoRealizadoHistoryRow> GetPedidoRealizadoByProveedorYFecha(ProveedorRowKey proveedor, DateTime fechaInicial, DateTime fechaFinal)
		{
			if (fechaInicial > fechaFinal)
			{
				throw new ArgumentException("La fecha inicial es posterior a la final");
			}

			return ixsaNex.Pridabex.DalCompact.SPs.GetPedidoRealizadoByProveedorYFecha(proveedor.ProveedorID, fechaInicial, fechaFinal);
		}

		public List<PedidoRecibidoHistoryRow> GetPedidoRecibidoByProveedorYFecha(ProveedorRowKey proveedor, DateTime fechaInicial, DateTime fechaFinal)
		{
			if (fechaInicial > fechaFinal)
			{
				throw new ArgumentException("La fecha inicial es posterior a la final");
			}

			return ixsaNex.Pridabex.DalCompact.SPs.GetPedidoRecibidoByProveedorYFecha(proveedor.ProveedorID, fechaInicial, fechaFinal);
		}

        public List<ProductosPedidosHistoryRow> GetProductosPedidosByProveedorYFecha(ProveedorRowKey proveedor, DateTime fechaInicial, DateTime fechaFinal)
		{
			if (fechaInicial > fechaFinal)
			{
				throw new ArgumentException("La fecha inicial es posterior a la final");
			}

			return ixsaNex.Pridabex.DalCompact.SPs.GetProductosPedidosByProveedorYFecha(proveedor.ProveedorID, fechaInicial, fechaFinal);
		}

        public List<ProductosRecibidosHistoryRow> GetProductosRecibidosByProveedorYFecha(ProveedorRowKey proveedor, DateTime fechaInicial, DateTime fechaFinal)
		{
			if (fechaInicial > fechaFinal)
			{
				throw new ArgumentException("La fecha inicial es posterior a la final");
			}

			return ixsaNex.Pridabex.DalCompact.SPs.GetProductosRecibidosByProveedorYFecha(proveedor.ProveedorID, fechaInicial, fechaFinal);
		}

		public List<PedidoEntradaLineaDetalleHistoryRow> GetPedidoEntradaLineaDetalleByPedidoEntrada(
			PedidoProveedorEntradaRowKey pedidoProveedorEntrada)
		{
			return ixsaNex.Pridabex.DalCompact.SPs.GetPedidoEntradaLineaDetalleByPedidoEntrada(pedidoProveedorEntrada.PedidoEntradaID);
		}

		public List<PedidoLineaDetalleHistoryRow> GetPedidoLineaDetalleByPedido(PedidoProveedorRowKey pedidoProveedor)
		{
			return ixsaNex.Pridabex.DalCompact.SPs.GetPedidoLineaDetalleByPedido(pedidoProveedor.PedidoProveedorID);
		}

		/// <summary>
		/// Same defaulting and validation as the order version above, but over received notes, with
		/// their invoice number and discount copied across.
		/// </summary>
		public List<PedidoProveedorEntrada> GetPedidoProveedorEntrada(ProveedorRowKey proveedor, DateTime? fechaInicial,
			DateTime? fechaFinal)
		{
			if (!fechaInicial.HasValue)
			{
				fechaInicial = new DateTime(1900, 1, 1);
			}

			if (!fechaFinal.HasValue)
			{
                fechaFinal = new DateTime(2100, 1, 1);
			}

			if (fechaInicial > fechaFinal)
			{
				throw new ArgumentException("La fecha inicial es posterior a la final");
			}

			return (from pedidoEnt in ixsaNex.Pridabex.DalCompact.SPs.GetPedidoEntradaByProveedorYFecha(proveedor.ProveedorID, fechaInicial.Value, fechaFinal.Value)
					select
						new PedidoProveedorEntrada
							{
								BaseImponible = pedidoEnt.BaseImponible,
								Descuento = pedidoEnt.Descuento,
								Fecha = pedidoEnt.Fecha,
								NumFactura = pedidoEnt.NumFactura,
								PedidoEntradaID = pedidoEnt.PedidoEntradaID,
								ProveedorID = pedidoEnt.ProveedorID,
								Total = pedidoEnt.Total,
								TotalImpuesto = pedidoEnt.TotalImpuesto,
								Lineas =
									ixsaNex.Pridabex.DalCompact.SPs.GetPedidoEntradaLineaByPedidoEntrada(pedidoEnt.PedidoEntradaID)
							}).ToList();
		}

		public List<AlarmaProducto> GetAlarmasProducto()
		{
            // An empty key passes the default ProveedorID to the alarms query.
            var key = new ProveedorRowKey() { };
            return this.GetAlarmasProducto(key);
		}

        public List<AlarmaProducto> GetAlarmasProducto(ProveedorRowKey proveedor)
		{
			return ixsaNex.Pridabex.DalCompact.SPs.GetAlarmasProducto(proveedor.ProveedorID);
		}

		public List<ProveedorRow> GetAllProveedores()
		{
			var loc = new List<ProveedorRow>();
			ixsaNex.Pridabex.DalCompact.ProveedorRowDAL.GetList(loc);
			return loc;
		}

        /// <summary>
        /// The date check comes before the null defaults, so a reversed range throws even when the
        /// other arguments are null.
        /// </summary>
        public List<PedidoProveedorSearchResult> SearchPedidoProveedor(ProveedorRowKey proveedor, DateTime fechaInicial, DateTime fechaFinal, PedidoProveedorEstadoRowKey estado, string departamento, string categoria, string clase)
		{
			if (fechaFinal < fechaInicial)
			{
				throw new ArgumentException("La fecha inicial es posterior a la final");
			}

			// Null supplier and state keys are replaced by empty keys so their default IDs reach
			// the stored procedure.
			if (proveedor == null)
			{
				proveedor = new ProveedorRowKey();
			}

			if (estado == null)
			{
                estado = new PedidoProveedorEstadoRowKey();
			}

            // Department, category and class become prefix patterns the same way as in
            // SearchProveedor.
            departamento = string.Format("{0}%", departamento);
            categoria = string.Format("{0}%", categoria);
            clase = string.Format("{0}%", clase);

            return ixsaNex.Pridabex.DalCompact.SPs.SearchPedidoProveedor(proveedor.ProveedorID, fechaInicial, fechaFinal, estado.PedidoProveedorEstadoID, departamento, categoria, clase);
		}

		/// <summary>
		/// Always returns a new PedidoProveedor built from whatever Get left in the row, with its
		/// lines loaded by a separate query.
		/// </summary>
		public PedidoProveedor GetPedidoProveedor(PedidoProveedorRowKey pedidoKey)
		{
			var pedido = new PedidoProveedorRow();
            ixsaNex.Pridabex.DalCompact.PedidoProveedorRowDAL.Get(pedidoKey, pedido);

			return new PedidoProveedor()
				{
                    BaseImponible = pedido.BaseImponible,
                    PedidoProveedorID = pedido.PedidoProveedorID,
                    Estado = pedido.Estado,
                    Fecha = pedido.Fecha,
                    ProveedorID = pedido.ProveedorID,
                    Total = pedido.Total,
                    TotalImpuesto = pedido.TotalImpuesto,
					Lineas = ixsaNex.Pridabex.DalCompact.SPs.GetPedidoLineaByPedido(pedido.PedidoProveedorID),
				};
		}

		/// <summary>
		/// Unlike the list version, this copies Estado, which AceptPedidoProveedorEntrada relies
		/// on, since it writes the object back through Update.
		/// </summary>
		public PedidoProveedorEntrada GetPedidoProveedorEntrada(PedidoProveedorEntradaRowKey pedidoEntradaKey)
		{
			var pedido = new PedidoProveedorEntradaRow();
			ixsaNex.Pridabex.DalCompact.PedidoProveedorEntradaRowDAL.Get(pedidoEntradaKey, pedido);

			return new PedidoProveedorEntrada()
			{
                BaseImponible = pedido.BaseImponible,
                Descuento = pedido.Descuento,
                Fecha = pedido.Fecha,
                NumFactura = pedido.NumFactura,
                PedidoEntradaID = pedido.PedidoEntradaID,
                ProveedorID = pedido.ProveedorID,
                Total = pedido.Total,
                TotalImpuesto = pedido.TotalImpuesto,
                Lineas = ixsaNex.Pridabex.DalCompact.SPs.GetPedidoEntradaLineaByPedidoEntrada(pedido.PedidoEntradaID),
                Estado = pedido.Estado,
			};
		}

        public List<PedidoProveedorEntradaSearchResult> SearchPedidoProveedorEntrada(ProveedorRowKey prov, DateTime fechaInicial, DateTime fechaFinal, PedidoProveedorEntradaEstadoRowKey  estado, string numFactura, string departamento, string categoria, string clase)
		{
		    if (fechaFinal < fechaInicial)
		    {
		        throw new ArgumentException("La fecha inicial es posterior a la final");
		    }

		    if (prov == null)
		    {
		        prov = new ProveedorRowKey();
		    }

		    if (estado == null)
		    {
		        estado = new PedidoProveedorEntradaEstadoRowKey();
		    }

		    departamento = string.Format("{0}%", departamento);
		    categoria = string.Format("{0}%", categoria);
		    clase = string.Format("{0}%", clase);
            // The invoice number is matched as a prefix like the other text filters.
            numFactura = string.Format("{0}%", numFactura);

		    return ixsaNex.Pridabex.DalCompact.SPs.SearchPedidoProveedorEntrada(prov.ProveedorID, fechaInicial, fechaFinal, estado.PedidoProveedorEntradaEstadoID, numFactura, departamento, categoria, clase);
		}

		public List<PedidoProveedorEstadoRow> GetAllPedidoProveedorEstado()
		{
			var loc = new List<PedidoProveedorEstadoRow>();
			ixsaNex.Pridabex.DalCompact.PedidoProveedorEstadoRowDAL.GetList(loc);
			return loc;
		}

        /// <summary>
        /// Sets only the order's estado to 3; totals and lines are left as they are.
        /// </summary>
        public void RecepcionPedidoProveedor(PedidoProveedorRow pedido)
        {
            this.Update("PedidoProveedor", "estado", 3, "pedidoProveedorID", pedido.PedidoProveedorID);
        }

		public void DeletePedidoProveedorLinea(PedidoProveedorLineaRowKey pPLineaKey)
		{
            // The key is formatted straight into the statement. Deleting a line does not recompute
            // the header totals.
            string _sql = string.Format("DELETE FROM PedidoProveedorLinea WHERE pedidoProveedorLineaID = {0}", pPLineaKey.PedidoProveedorLineaID);
            DatabaseObj.Current.ExecuteNonQuery(CommandType.Text, _sql);
		}

		public void DeletePedidoProveedorEntradaLinea(PedidoProveedorEntradaLineaRowKey pPEntradaLineaKey)
		{
            string _sql = string.Format("DELETE FROM PedidoProveedorEntradaLinea WHERE pedidoEntradaLineaID = {0}", pPEntradaLineaKey.PedidoEntradaLineaID);
            DatabaseObj.Current.ExecuteNonQuery(CommandType.Text, _sql);
		}

		/// <summary>
		/// Confirms a received note: adds each line's quantity to product stock, recomputes line
		/// and header totals, and sets state 2, all in one transaction.
		/// </summary>
		public void AceptPedidoProveedorEntrada(PedidoProveedorEntradaRowKey key)
		{
            // If anything throws before Complete, the stock increases are rolled back along with
            // the totals and state.
            using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, new TimeSpan(0, 30, 0)))
            {

                var peDefinitivo = this.GetPedidoProveedorEntrada(key);

                foreach (var line in peDefinitivo.Lineas)
                {
                    var product = new ProductoRow();
                    // The product is re-read for every line, and the new stock is the stored stock
                    // plus the line quantity. Example: stock 5 and Cantidad 3 writes 8.
                    ixsaNex.Pridabex.DalCompact.ProductoRowDAL.Get(new ProductoRowKey { ProductoID = line.ProductoID }, product);

                    this.Update("Producto", "stock", product.Stock + line.Cantidad, "productoID", line.ProductoID);
                }

                decimal subtotal = 0;
                decimal totalIVA = 0;
                // Totals use the costs and tax rates already on the received lines, not fresh
                // product data as in cloning; the formula matches ClonePedidoProveedor.
                foreach (var line in peDefinitivo.Lineas)
                {
                    var base_imp = line.Coste * (decimal)line.Cantidad;
                    line.SubTotal = Math.Round(base_imp - ((base_imp * (decimal)line.Descuento) / 100), 2, MidpointRounding.ToEven);
                    subtotal += line.SubTotal;
                    var porc = ((double)line.PorcIva + line.PorcRE);
                    totalIVA += Math.Round(line.SubTotal * ((decimal)porc / 100), 2, MidpointRounding.ToEven);

                    ixsaNex.Pridabex.DalCompact.PedidoProveedorEntradaLineaRowDAL.Update(line);
                }

                peDefinitivo.BaseImponible = subtotal;
                peDefinitivo.TotalImpuesto = totalIVA;
                peDefinitivo.Total = subtotal + totalIVA;

                // The state changes only after all lines and stock are written, inside the same
                // scope.
                peDefinitivo.Estado = 2;
                ixsaNex.Pridabex.DalCompact.PedidoProveedorEntradaRowDAL.Update(peDefinitivo);

                scope.Complete();

            }
		}

		public List<PedidoProveedorEntradaEstadoRow> GetAllPedidoProveedorEntradaEstado()
		{
			var loc = new List<PedidoProveedorEntradaEstadoRow>();
			ixsaNex.Pridabex.DalCompact.PedidoProveedorEntradaEstadoRowDAL.GetList(loc);
			return loc;
		}

        public void DeleteProveedor(ProveedorRowKey proveedorKey)
		{
			try
			{
                // Any exception from the hard delete is swallowed, and the supplier is instead
                // flagged with eliminado = 1, so the row remains.
                ixsaNex.Pridabex.DalCompact.ProveedorRowDAL.Delete(proveedorKey);
			}
			catch
			{
                this.Update("Proveedor", "eliminado", (int)Utilities.TipoEliminado.DeleteBD, "proveedorID", proveedorKey.ProveedorID);
			}
		}

        public ProveedorRow GetProveedorByName(string name)
        {
            ProveedorRow proveedor = null;
            // The lookup yields a Guid; an empty one means no match, and the method then returns
            // null instead of a blank row.
            var skey = new ProveedorRowKey { ProveedorID = ixsaNex.Pridabex.DalCompact.SPs.SearchProveedorByName(name) };

            if (skey.ProveedorID != Guid.Empty)
            {
                proveedor = new ProveedorRow();
                ixsaNex.Pridabex.DalCompact.ProveedorRowDAL.Get(skey, proveedor);
            }

            return proveedor;
        }

        /// <summary>
        /// Shared by SendPedidoProveedor and CancelPedidoProveedor: reloads the order, recomputes
        /// and saves each line's SubTotal, then writes the header totals and the given state in one
        /// transaction.
        /// </summary>
        private void UpdatePedidoTotales(PedidoProveedorRowKey key, int status)
        {
            using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, new TimeSpan(0, 30, 0)))
            {

                var pPedido = this.GetPedidoProveedor(key);

                decimal subtotal = 0;
                decimal totalIVA = 0;
                foreach (var line in pPedido.Lineas)
                {
                    // Same discount and rounding rules as in cloning, but costs and tax
                    // percentages come from the stored lines rather than the products.
                    var base_imp = line.Coste * (decimal)line.Cantidad;
                    line.SubTotal = Math.Round(base_imp - ((base_imp * (decimal)line.Descuento) / 100), 2, MidpointRounding.ToEven);
                    subtotal += line.SubTotal;
                    var porc = ((double)line.PorcIva + line.PorcRE);
                    totalIVA += Math.Round(line.SubTotal * ((decimal)porc / 100), 2, MidpointRounding.ToEven);

                    // Each line is saved with its new SubTotal before the header, so line and
                    // header totals commit together.
                    ixsaNex.Pridabex.DalCompact.PedidoProveedorLineaRowDAL.Update(line);
                }

                pPedido.BaseImponible = subtotal;
                pPedido.TotalImpuesto = totalIVA;
                pPedido.Total = subtotal + totalIVA;
                pPedido.Estado = status;

                ixsaNex.Pridabex.DalCompact.PedidoProveedorRowDAL.Update(pPedido);
                 
                scope.Complete();

            }
        }
	}
}
