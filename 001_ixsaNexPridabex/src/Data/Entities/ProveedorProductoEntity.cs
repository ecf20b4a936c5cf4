/*
 * Holds one row of ProveedorProducto, which ties a supplier Guid to a product long with an
 * optional cost and a reference string. The key class holds only the surrogate
 * ProveedorProductoID, so the supplier and product pair is not a key here. Coste is decimal?, the
 * same type as ProductoRow.Coste, so a supplier cost and a product cost can be compared or copied
 * without casts.
 */
using System;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.Data.Entities
{
	/// <summary>
	///  Row entity class for table 'ProveedorProducto'.
	/// </summary>
	[Serializable]
	public class ProveedorProductoRow
	{
		/// <summary>
		/// This surrogate ID is the only key, so nothing in the class prevents two rows with the
		/// same ProveedorID and ProductoID.
		/// </summary>
		private int _proveedorProductoID;
		/// <summary>
		///  Entity property from database table column 'ProveedorProductoID'.
		/// </summary>
		public int ProveedorProductoID
		{
			get { return _proveedorProductoID; }
			set { _proveedorProductoID = value; }
		}

		private Guid _proveedorID;
		/// <summary>
		///  Entity property from database table column 'ProveedorID'.
		/// </summary>
		public Guid ProveedorID
		{
			get { return _proveedorID; }
			set { _proveedorID = value; }
		}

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
		/// Nullable, so a supplier link can exist without a cost, and comparing a null cost with
		/// another value yields false.
		/// </summary>
		private decimal? _coste;
		/// <summary>
		///  Entity property from database table column 'Coste'.
		/// </summary>
		public decimal? Coste
		{
			get { return _coste; }
			set { _coste = value; }
		}

		/// <summary>
		/// Free text, null until assigned.
		/// </summary>
		private string _referencia;
		/// <summary>
		///  Entity property from database table column 'Referencia'.
		/// </summary>
		public string Referencia
		{
			get { return _referencia; }
			set { _referencia = value; }
		}
		/// <summary>
		///  Entity constructor for row 'ProveedorProducto'..
		/// </summary>
		public ProveedorProductoRow()
		{
		}
	}

	/// <summary>
	///  Row entity key class for table 'ProveedorProducto'.
	/// </summary>
	[Serializable]
	public class ProveedorProductoRowKey
	{
		/// <summary>
		/// Carries neither ProveedorID nor ProductoID.
		/// </summary>
		private int _proveedorProductoID;
		/// <summary>
		///  Entity property from database table column 'ProveedorProductoID'.
		/// </summary>
		public int ProveedorProductoID
		{
			get { return _proveedorProductoID; }
			set { _proveedorProductoID = value; }
		}
	}

}
