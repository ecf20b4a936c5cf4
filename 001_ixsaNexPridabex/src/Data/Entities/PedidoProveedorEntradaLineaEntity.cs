/*
 * Holds one row of PedidoProveedorEntradaLinea and a key class holding just the line ID. A row
 * records the parent entry, the product, the quantity, the cost, the percentages, the discount and
 * the subtotal. Nothing here derives SubTotal from the other values: it is stored as assigned, so
 * code that changes Cantidad, Coste or Descuento must also set SubTotal.
 */
using System;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.Data.Entities
{
	/// <summary>
	///  Row entity class for table 'PedidoProveedorEntradaLinea'.
	/// </summary>
	[Serializable]
	public class PedidoProveedorEntradaLineaRow
	{
		private int _pedidoEntradaLineaID;
		/// <summary>
		///  Entity property from database table column 'PedidoEntradaLineaID'.
		/// </summary>
		public int PedidoEntradaLineaID
		{
			get { return _pedidoEntradaLineaID; }
			set { _pedidoEntradaLineaID = value; }
		}

		/// <summary>
		/// Points to the parent entry by int ID, and nothing here checks that such an entry exists.
		/// </summary>
		private int _pedidoEntradaID;
		/// <summary>
		///  Entity property from database table column 'PedidoEntradaID'.
		/// </summary>
		public int PedidoEntradaID
		{
			get { return _pedidoEntradaID; }
			set { _pedidoEntradaID = value; }
		}

		/// <summary>
		/// Declared long, the same type as ProductoRow.ProductoID, so IDs copy between the two
		/// without a cast.
		/// </summary>
		private long _productoID;
		/// <summary>
		///  Entity property from database table column 'ProductoID'.
		/// </summary>
		public long ProductoID
		{
			get { return _productoID; }
			set { _productoID = value; }
		}

		/// <summary>
		/// Declared double, so fractional quantities fit here, unlike the int Cantidad of
		/// PedidoProveedorLineaRow. Copying a value from here into that class needs an explicit
		/// cast, which truncates: 2.5 becomes 2.
		/// </summary>
		private double _cantidad;
		/// <summary>
		///  Entity property from database table column 'Cantidad'.
		/// </summary>
		public double Cantidad
		{
			get { return _cantidad; }
			set { _cantidad = value; }
		}

		/// <summary>
		/// Money uses decimal while the percentages below use double. C# has no implicit conversion
		/// between the two, so an expression such as Coste * (decimal)PorcIva needs a cast on one
		/// side.
		/// </summary>
		private decimal _coste;
		/// <summary>
		///  Entity property from database table column 'Coste'.
		/// </summary>
		public decimal Coste
		{
			get { return _coste; }
			set { _coste = value; }
		}

		private double _porcIva;
		/// <summary>
		///  Entity property from database table column 'PorcIva'.
		/// </summary>
		public double PorcIva
		{
			get { return _porcIva; }
			set { _porcIva = value; }
		}

		private double _porcRE;
		/// <summary>
		///  Entity property from database table column 'PorcRE'.
		/// </summary>
		public double PorcRE
		{
			get { return _porcRE; }
			set { _porcRE = value; }
		}

		private double _descuento;
		/// <summary>
		///  Entity property from database table column 'Descuento'.
		/// </summary>
		public double Descuento
		{
			get { return _descuento; }
			set { _descuento = value; }
		}

		/// <summary>
		/// Declared decimal like Coste, so the two combine without casts, while Descuento, being
		/// double, needs one.
		/// </summary>
		private decimal _subTotal;
		/// <summary>
		///  Entity property from database table column 'SubTotal'.
		/// </summary>
		public decimal SubTotal
		{
			get { return _subTotal; }
			set { _subTotal = value; }
		}
		/// <summary>
		///  Entity constructor for row 'PedidoProveedorEntradaLinea'..
		/// </summary>
		public PedidoProveedorEntradaLineaRow()
		{
		}
	}

	/// <summary>
	///  Row entity key class for table 'PedidoProveedorEntradaLinea'.
	/// </summary>
	[Serializable]
	public class PedidoProveedorEntradaLineaRowKey
	{
		/// <summary>
		/// This is the only key column, so PedidoEntradaID plays no part in addressing a line.
		/// </summary>
		private int _pedidoEntradaLineaID;
		/// <summary>
		///  Entity property from database table column 'PedidoEntradaLineaID'.
		/// </summary>
		public int PedidoEntradaLineaID
		{
			get { return _pedidoEntradaLineaID; }
			set { _pedidoEntradaLineaID = value; }
		}
	}

}
