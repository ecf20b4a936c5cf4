/*
 * Holds one row of the Producto table, and a key class holding only ProductoID. The row groups the
 * brand, the prices, the stock levels, a photo, the purchase and sale tax IDs, the classification
 * IDs, the default supplier, the points and commission settings, and several flags. Nullable
 * members can hold null apart from zero. Non-nullable value members default to their type's
 * default until set. The class keeps no rule between related members, so consistency between
 * prices, limits and flags rests with the code that fills and reads the row.
 */
using System;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.Data.Entities
{
	/// <summary>
	///  Row entity class for table 'Producto'.
	/// </summary>
	[Serializable]
	public class ProductoRow
	{
		/// <summary>
		/// Declared long, and the other rows that refer to products use long as well, so IDs copy
		/// without casts.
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
		/// Non-nullable, unlike ProveedorDefectoID, so every row carries some brand value and
		/// cannot hold null here.
		/// </summary>
		private Guid _marcaID;
		/// <summary>
		///  Entity property from database table column 'MarcaID'.
		/// </summary>
		public Guid MarcaID
		{
			get { return _marcaID; }
			set { _marcaID = value; }
		}

		private string _nombre;
		/// <summary>
		///  Entity property from database table column 'Nombre'.
		/// </summary>
		public string Nombre
		{
			get { return _nombre; }
			set { _nombre = value; }
		}

		/// <summary>
		/// Nullable, while Pvp is not: a product can lack a cost but always carries a price value.
		/// Reading Coste.Value when it is null throws InvalidOperationException.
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

		private decimal _pvp;
		/// <summary>
		///  Entity property from database table column 'Pvp'.
		/// </summary>
		public decimal Pvp
		{
			get { return _pvp; }
			set { _pvp = value; }
		}

		/// <summary>
		/// Stock, StockMinimo and StockMaximo are separate double? values. Nothing here keeps Stock
		/// between the two limits or the minimum below the maximum, and comparing with a null side
		/// yields false under lifted operators.
		/// </summary>
		private double? _stock;
		/// <summary>
		///  Entity property from database table column 'Stock'.
		/// </summary>
		public double? Stock
		{
			get { return _stock; }
			set { _stock = value; }
		}

		private double? _stockMinimo;
		/// <summary>
		///  Entity property from database table column 'StockMinimo'.
		/// </summary>
		public double? StockMinimo
		{
			get { return _stockMinimo; }
			set { _stockMinimo = value; }
		}

		private double? _stockMaximo;
		/// <summary>
		///  Entity property from database table column 'StockMaximo'.
		/// </summary>
		public double? StockMaximo
		{
			get { return _stockMaximo; }
			set { _stockMaximo = value; }
		}

		/// <summary>
		/// The getter returns the stored array itself, not a copy, so changing bytes in the
		/// returned array changes this row's photo too.
		/// </summary>
		private byte[] _foto;
		/// <summary>
		///  Entity property from database table column 'Foto'.
		/// </summary>
		public byte[] Foto
		{
			get { return _foto; }
			set { _foto = value; }
		}

		/// <summary>
		/// Purchase and sale taxes are held as separate IDs, unlike ServicioRow, which has a single
		/// ImpuestoID.
		/// </summary>
		private int _impuestoCompraID;
		/// <summary>
		///  Entity property from database table column 'ImpuestoCompraID'.
		/// </summary>
		public int ImpuestoCompraID
		{
			get { return _impuestoCompraID; }
			set { _impuestoCompraID = value; }
		}

		private int _impuestoVentaID;
		/// <summary>
		///  Entity property from database table column 'ImpuestoVentaID'.
		/// </summary>
		public int ImpuestoVentaID
		{
			get { return _impuestoVentaID; }
			set { _impuestoVentaID = value; }
		}

		private int _departamentoID;
		/// <summary>
		///  Entity property from database table column 'DepartamentoID'.
		/// </summary>
		public int DepartamentoID
		{
			get { return _departamentoID; }
			set { _departamentoID = value; }
		}

		/// <summary>
		/// CategoriaID and ClaseID are nullable, while DepartamentoID is not, so only the
		/// department always carries a value.
		/// </summary>
		private int? _categoriaID;
		/// <summary>
		///  Entity property from database table column 'CategoriaID'.
		/// </summary>
		public int? CategoriaID
		{
			get { return _categoriaID; }
			set { _categoriaID = value; }
		}

		private int? _claseID;
		/// <summary>
		///  Entity property from database table column 'ClaseID'.
		/// </summary>
		public int? ClaseID
		{
			get { return _claseID; }
			set { _claseID = value; }
		}

		/// <summary>
		/// Nullable Guid, so a product may have no default supplier.
		/// </summary>
		private Guid? _proveedorDefectoID;
		/// <summary>
		///  Entity property from database table column 'ProveedorDefectoID'.
		/// </summary>
		public Guid? ProveedorDefectoID
		{
			get { return _proveedorDefectoID; }
			set { _proveedorDefectoID = value; }
		}

		private string _observaciones;
		/// <summary>
		///  Entity property from database table column 'Observaciones'.
		/// </summary>
		public string Observaciones
		{
			get { return _observaciones; }
			set { _observaciones = value; }
		}

		/// <summary>
		/// Declared double?, the same type as ProductosServicioRow.ConsumoDosis, so the two combine
		/// without casts, and any arithmetic with a null side yields null.
		/// </summary>
		private double? _numDosis;
		/// <summary>
		///  Entity property from database table column 'NumDosis'.
		/// </summary>
		public double? NumDosis
		{
			get { return _numDosis; }
			set { _numDosis = value; }
		}

		/// <summary>
		/// Puntos and Comision are independent of ActivarPuntos and ActivarComision, and nothing
		/// here clears a value when its flag is false.
		/// </summary>
		private double? _puntos;
		/// <summary>
		///  Entity property from database table column 'Puntos'.
		/// </summary>
		public double? Puntos
		{
			get { return _puntos; }
			set { _puntos = value; }
		}

		private double? _comision;
		/// <summary>
		///  Entity property from database table column 'Comision'.
		/// </summary>
		public double? Comision
		{
			get { return _comision; }
			set { _comision = value; }
		}

		private double? _porcDescuento;
		/// <summary>
		///  Entity property from database table column 'PorcDescuento'.
		/// </summary>
		public double? PorcDescuento
		{
			get { return _porcDescuento; }
			set { _porcDescuento = value; }
		}

		/// <summary>
		/// PvpMin and PvpMax are stored as given, and no check keeps Pvp between them or the
		/// minimum below the maximum.
		/// </summary>
		private decimal? _pvpMin;
		/// <summary>
		///  Entity property from database table column 'PvpMin'.
		/// </summary>
		public decimal? PvpMin
		{
			get { return _pvpMin; }
			set { _pvpMin = value; }
		}

		private decimal? _pvpMax;
		/// <summary>
		///  Entity property from database table column 'PvpMax'.
		/// </summary>
		public decimal? PvpMax
		{
			get { return _pvpMax; }
			set { _pvpMax = value; }
		}

		/// <summary>
		/// Activo and Eliminado are separate flags, and the class lets both be true at once.
		/// </summary>
		private bool _activo;
		/// <summary>
		///  Entity property from database table column 'Activo'.
		/// </summary>
		public bool Activo
		{
			get { return _activo; }
			set { _activo = value; }
		}

		private bool _activarPuntos;
		/// <summary>
		///  Entity property from database table column 'ActivarPuntos'.
		/// </summary>
		public bool ActivarPuntos
		{
			get { return _activarPuntos; }
			set { _activarPuntos = value; }
		}

		private bool _activarComision;
		/// <summary>
		///  Entity property from database table column 'ActivarComision'.
		/// </summary>
		public bool ActivarComision
		{
			get { return _activarComision; }
			set { _activarComision = value; }
		}

		private bool _activarGenerico;
		/// <summary>
		///  Entity property from database table column 'ActivarGenerico'.
		/// </summary>
		public bool ActivarGenerico
		{
			get { return _activarGenerico; }
			set { _activarGenerico = value; }
		}

		private bool _eliminado;
		/// <summary>
		///  Entity property from database table column 'Eliminado'.
		/// </summary>
		public bool Eliminado
		{
			get { return _eliminado; }
			set { _eliminado = value; }
		}

		/// <summary>
		/// Nullable, so a product can have no sale order value.
		/// </summary>
		private int? _ordenVenta;
		/// <summary>
		///  Entity property from database table column 'OrdenVenta'.
		/// </summary>
		public int? OrdenVenta
		{
			get { return _ordenVenta; }
			set { _ordenVenta = value; }
		}

		private bool _usoInterno;
		/// <summary>
		///  Entity property from database table column 'UsoInterno'.
		/// </summary>
		public bool UsoInterno
		{
			get { return _usoInterno; }
			set { _usoInterno = value; }
		}
		/// <summary>
		///  Entity constructor for row 'Producto'..
		/// </summary>
		public ProductoRow()
		{
		}
	}

	/// <summary>
	///  Row entity key class for table 'Producto'.
	/// </summary>
	[Serializable]
	public class ProductoRowKey
	{
		/// <summary>
		/// Holds only ProductoID, and the other rows refer to products by this long value.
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
	}

}
