/*
 * Holds one row of PedidoProveedorLinea and a key class with only the line ID. The row has the
 * same shape as PedidoProveedorEntradaLineaRow except that Cantidad is an int, so line values
 * copied between the two types need casts for the quantity. SubTotal is stored, not computed, and
 * setting Cantidad or Coste leaves it unchanged.
 */
using System;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.Data.Entities
{
	/// <summary>
	///  Row entity class for table 'PedidoProveedorLinea'.
	/// </summary>
	[Serializable]
	public class PedidoProveedorLineaRow
	{
		private int _pedidoProveedorLineaID;
		/// <summary>
		///  Entity property from database table column 'PedidoProveedorLineaID'.
		/// </summary>
		public int PedidoProveedorLineaID
		{
			get { return _pedidoProveedorLineaID; }
			set { _pedidoProveedorLineaID = value; }
		}

		/// <summary>
		/// Points to the parent order by int ID, and nothing here verifies that the order exists.
		/// </summary>
		private int _pedidoProveedorID;
		/// <summary>
		///  Entity property from database table column 'PedidoProveedorID'.
		/// </summary>
		public int PedidoProveedorID
		{
			get { return _pedidoProveedorID; }
			set { _pedidoProveedorID = value; }
		}

		/// <summary>
		/// Declared long to match ProductoRow.ProductoID.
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
		/// Whole units only: assigning a double such as 2.5 requires an explicit cast, which
		/// truncates it to 2.
		/// </summary>
		private int _cantidad;
		/// <summary>
		///  Entity property from database table column 'Cantidad'.
		/// </summary>
		public int Cantidad
		{
			get { return _cantidad; }
			set { _cantidad = value; }
		}

		/// <summary>
		/// Declared decimal, while PorcIva, PorcRE and Descuento are double, so any arithmetic
		/// mixing them needs an explicit conversion, because C# converts neither way implicitly.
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
		/// Kept as assigned, and nothing in the class recomputes it from the quantity, the cost or
		/// the percentages.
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
		///  Entity constructor for row 'PedidoProveedorLinea'..
		/// </summary>
		public PedidoProveedorLineaRow()
		{
		}
	}

	/// <summary>
	///  Row entity key class for table 'PedidoProveedorLinea'.
	/// </summary>
	[Serializable]
	public class PedidoProveedorLineaRowKey
	{
		/// <summary>
		/// The key holds only the line ID, so two lines of the same order are told apart by this
		/// value alone.
		/// </summary>
		private int _pedidoProveedorLineaID;
		/// <summary>
		///  Entity property from database table column 'PedidoProveedorLineaID'.
		/// </summary>
		public int PedidoProveedorLineaID
		{
			get { return _pedidoProveedorLineaID; }
			set { _pedidoProveedorLineaID = value; }
		}
	}

}
