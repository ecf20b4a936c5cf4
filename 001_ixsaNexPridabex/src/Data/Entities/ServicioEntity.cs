/*
 * Holds one row of the Servicio table, and a key class with only ServicioID. The row resembles
 * ProductoRow in its price, points, commission and flag members, but it has a single ImpuestoID,
 * two DateTime? timing values and a set of TagServicioCompuesto members. All members are plain get
 * and set pairs, so no rule links a flag to its value or a price to its limits, and the caller
 * must keep them consistent.
 */
using System;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.Data.Entities
{
	/// <summary>
	///  Row entity class for table 'Servicio'.
	/// </summary>
	[Serializable]
	public class ServicioRow
	{
		/// <summary>
		/// Declared long, matching ProductosServicioRow.ServicioID and the nullable
		/// AgendaRow.ServicioID.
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
		/// Non-nullable decimal, while PvpMin and PvpMax are nullable, so every service carries a
		/// price value.
		/// </summary>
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
		/// A single tax ID, whereas ProductoRow keeps separate purchase and sale tax IDs.
		/// </summary>
		private int _impuestoID;
		/// <summary>
		///  Entity property from database table column 'ImpuestoID'.
		/// </summary>
		public int ImpuestoID
		{
			get { return _impuestoID; }
			set { _impuestoID = value; }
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
		/// CategoriaID and ClaseID may be null, but DepartamentoID always holds an int.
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
		/// The getter hands out the stored array itself, so changes to its bytes show up in this
		/// row.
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
		/// Held as DateTime? rather than TimeSpan, so any arithmetic goes through DateTime members,
		/// and Value throws when the value is null.
		/// </summary>
		private DateTime? _tiempoMedio;
		/// <summary>
		///  Entity property from database table column 'TiempoMedio'.
		/// </summary>
		public DateTime? TiempoMedio
		{
			get { return _tiempoMedio; }
			set { _tiempoMedio = value; }
		}

		/// <summary>
		/// Nullable like TiempoMedio and independent of it, so either can be set without the other.
		/// </summary>
		private DateTime? _tiempoTransicion;
		/// <summary>
		///  Entity property from database table column 'TiempoTransicion'.
		/// </summary>
		public DateTime? TiempoTransicion
		{
			get { return _tiempoTransicion; }
			set { _tiempoTransicion = value; }
		}

		private string _descripcion;
		/// <summary>
		///  Entity property from database table column 'Descripcion'.
		/// </summary>
		public string Descripcion
		{
			get { return _descripcion; }
			set { _descripcion = value; }
		}

		/// <summary>
		/// Puntos and Comision are nullable doubles, and nothing here clears them when
		/// ActivarPuntos or ActivarComision is false.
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
		/// PvpMin and PvpMax are not checked against Pvp or against each other.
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
		/// Activo and Eliminado are independent flags, and the class allows any combination.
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

		private int? _ordenVenta;
		/// <summary>
		///  Entity property from database table column 'OrdenVenta'.
		/// </summary>
		public int? OrdenVenta
		{
			get { return _ordenVenta; }
			set { _ordenVenta = value; }
		}

		/// <summary>
		/// The two name tags are free strings, null until assigned.
		/// </summary>
		private string _tagServicioCompuestoNombre1;
		/// <summary>
		///  Entity property from database table column 'TagServicioCompuestoNombre1'.
		/// </summary>
		public string TagServicioCompuestoNombre1
		{
			get { return _tagServicioCompuestoNombre1; }
			set { _tagServicioCompuestoNombre1 = value; }
		}

		private string _tagServicioCompuestoNombre2;
		/// <summary>
		///  Entity property from database table column 'TagServicioCompuestoNombre2'.
		/// </summary>
		public string TagServicioCompuestoNombre2
		{
			get { return _tagServicioCompuestoNombre2; }
			set { _tagServicioCompuestoNombre2 = value; }
		}

		/// <summary>
		/// Non-nullable double, unlike Comision, so it reads as 0 when never set rather than null.
		/// </summary>
		private double _tagServicioCompuestoComision1;
		/// <summary>
		///  Entity property from database table column 'TagServicioCompuestoComision1'.
		/// </summary>
		public double TagServicioCompuestoComision1
		{
			get { return _tagServicioCompuestoComision1; }
			set { _tagServicioCompuestoComision1 = value; }
		}

		/// <summary>
		/// A plain bool stored as given, and no logic ties it to the tag members above.
		/// </summary>
		private bool _servicioCompuestoActivo;
		/// <summary>
		///  Entity property from database table column 'ServicivoCompuestoActivo'.
		/// </summary>
		public bool ServicioCompuestoActivo
		{
			get { return _servicioCompuestoActivo; }
			set { _servicioCompuestoActivo = value; }
		}
		/// <summary>
		///  Entity constructor for row 'Servicio'..
		/// </summary>
		public ServicioRow()
		{
		}
	}

	/// <summary>
	///  Row entity key class for table 'Servicio'.
	/// </summary>
	[Serializable]
	public class ServicioRowKey
	{
		/// <summary>
		/// The only key column, the same long that other rows use to refer to services.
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
	}

}
