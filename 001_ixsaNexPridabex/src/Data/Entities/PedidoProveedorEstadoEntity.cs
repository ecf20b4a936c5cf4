/*
 * Holds one row of the PedidoProveedorEstado table, an int ID with its Estado text, and a key
 * class that carries only the ID.
 */
using System;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.Data.Entities
{
	/// <summary>
	///  Row entity class for table 'PedidoProveedorEstado'.
	/// </summary>
	[Serializable]
	public class PedidoProveedorEstadoRow
	{
		/// <summary>
		/// Holds 0 on a freshly constructed row until the caller assigns the ID.
		/// </summary>
		private int _pedidoProveedorEstadoID;
		/// <summary>
		///  Entity property from database table column 'PedidoProveedorEstadoID'.
		/// </summary>
		public int PedidoProveedorEstadoID
		{
			get { return _pedidoProveedorEstadoID; }
			set { _pedidoProveedorEstadoID = value; }
		}

		/// <summary>
		/// Null until assigned, and any string, including an empty one, is accepted.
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
		///  Entity constructor for row 'PedidoProveedorEstado'..
		/// </summary>
		public PedidoProveedorEstadoRow()
		{
		}
	}

	/// <summary>
	///  Row entity key class for table 'PedidoProveedorEstado'.
	/// </summary>
	[Serializable]
	public class PedidoProveedorEstadoRowKey
	{
		/// <summary>
		/// Must equal the row's PedidoProveedorEstadoID to address it, and nothing in either class
		/// keeps the two in step.
		/// </summary>
		private int _pedidoProveedorEstadoID;
		/// <summary>
		///  Entity property from database table column 'PedidoProveedorEstadoID'.
		/// </summary>
		public int PedidoProveedorEstadoID
		{
			get { return _pedidoProveedorEstadoID; }
			set { _pedidoProveedorEstadoID = value; }
		}
	}

}
