/*
 * Holds one row of ProductosServicio, which links a ServicioID to a ProductoID with an optional
 * ConsumoDosis, and a key class holding only its own int ID. Because the key is the surrogate ID,
 * the service and product pair is not part of it.
 */
using System;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.Data.Entities
{
	/// <summary>
	///  Row entity class for table 'ProductosServicio'.
	/// </summary>
	[Serializable]
	public class ProductosServicioRow
	{
		/// <summary>
		/// The key is this surrogate ID, so nothing in the class stops two rows from holding the
		/// same ServicioID and ProductoID pair.
		/// </summary>
		private int _productosServicioID;
		/// <summary>
		///  Entity property from database table column 'ProductosServicioID'.
		/// </summary>
		public int ProductosServicioID
		{
			get { return _productosServicioID; }
			set { _productosServicioID = value; }
		}

		/// <summary>
		/// Declared long to match ServicioRow.ServicioID, just as ProductoID matches
		/// ProductoRow.ProductoID.
		/// </summary>
		private long _servicioID;
		/// <summary>
		///  Entity property from database table column 'ServicioID'.
		/// </summary>
		public long ServicioID
		{
			get { return _servicioID; }
			set { _servicioID = value; }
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
		/// Nullable, so a null value stays distinct from zero, and arithmetic with it yields null
		/// under lifted operators, for example null * 3 is null.
		/// </summary>
		private double? _consumoDosis;
		/// <summary>
		///  Entity property from database table column 'ConsumoDosis'.
		/// </summary>
		public double? ConsumoDosis
		{
			get { return _consumoDosis; }
			set { _consumoDosis = value; }
		}
		/// <summary>
		///  Entity constructor for row 'ProductosServicio'..
		/// </summary>
		public ProductosServicioRow()
		{
		}
	}

	/// <summary>
	///  Row entity key class for table 'ProductosServicio'.
	/// </summary>
	[Serializable]
	public class ProductosServicioRowKey
	{
		/// <summary>
		/// Addresses the link row only and carries neither the service nor the product ID.
		/// </summary>
		private int _productosServicioID;
		/// <summary>
		///  Entity property from database table column 'ProductosServicioID'.
		/// </summary>
		public int ProductosServicioID
		{
			get { return _productosServicioID; }
			set { _productosServicioID = value; }
		}
	}

}
