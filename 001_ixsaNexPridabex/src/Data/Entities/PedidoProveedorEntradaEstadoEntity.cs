/*
 * Holds one row of the PedidoProveedorEntradaEstado table as an ID plus an Estado text. A separate
 * key class carries only the ID, so a row can be addressed without its text.
 */
using System;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.Data.Entities
{
	/// <summary>
	///  Row entity class for table 'PedidoProveedorEntradaEstado'.
	/// </summary>
	[Serializable]
	public class PedidoProveedorEntradaEstadoRow
	{
		/// <summary>
		/// A row built with the parameterless constructor holds 0 here until a caller assigns the
		/// ID.
		/// </summary>
		private int _pedidoProveedorEntradaEstadoID;
		/// <summary>
		///  Entity property from database table column 'PedidoProveedorEntradaEstadoID'.
		/// </summary>
		public int PedidoProveedorEntradaEstadoID
		{
			get { return _pedidoProveedorEntradaEstadoID; }
			set { _pedidoProveedorEntradaEstadoID = value; }
		}

		/// <summary>
		/// Stays null until set, and the setter stores any string without checks.
		/// </summary>
		private string _estado;
		/// <summary>
		///  Entity property from database table column 'Estado'.
		/// </summary>
		public string Estado
		{
			get { return _estado; }
			set { _estado = value; }
		}
		/// <summary>
		///  Entity constructor for row 'PedidoProveedorEntradaEstado'..
		/// </summary>
		public PedidoProveedorEntradaEstadoRow()
		{
		}
	}

	/// <summary>
	///  Row entity key class for table 'PedidoProveedorEntradaEstado'.
	/// </summary>
	[Serializable]
	public class PedidoProveedorEntradaEstadoRowKey
	{
		/// <summary>
		/// This only addresses the intended row when it equals that row's
		/// PedidoProveedorEntradaEstadoID, and nothing in either class ties the two together.
		/// </summary>
		private int _pedidoProveedorEntradaEstadoID;
		/// <summary>
		///  Entity property from database table column 'PedidoProveedorEntradaEstadoID'.
		/// </summary>
		public int PedidoProveedorEntradaEstadoID
		{
			get { return _pedidoProveedorEntradaEstadoID; }
			set { _pedidoProveedorEntradaEstadoID = value; }
		}
	}

}
