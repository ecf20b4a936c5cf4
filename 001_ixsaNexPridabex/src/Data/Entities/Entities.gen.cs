#pragma warning disable 1591

namespace ixsaNex.Pridabex.Data.Entities
{

	/// <summary>
	/// Represents a row in 'ClienteSaldoMovimientoPago'. 
	/// </summary>
	[global::System.Serializable]
    public partial class ClienteSaldoMovimientoPagoRow
	{
		#region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'ClienteSaldoMovimientoPagoID'.
        /// </summary>
        public int ClienteSaldoMovimientoPagoID
        {
			// ClienteSaldoMovimientoPagoRowKey holds this same int identifier, so the two must
			// keep the same type for a key to be filled from a row by plain assignment; changing
			// one without the other breaks that copy at compile time.
			get { return _clienteSaldoMovimientoPagoID; }
			set { _clienteSaldoMovimientoPagoID = value; }
        }
    
	    /// <summary>
        /// Represents the column 'ClienteSaldoMovimientoID'.
        /// </summary>
        public int ClienteSaldoMovimientoID
        {
			// Links the payment to a ClienteSaldoMovimiento record by int id. Nothing in this
			// class checks that a matching record exists, and an unset value simply reads 0.
			get { return _clienteSaldoMovimientoID; }
			set { _clienteSaldoMovimientoID = value; }
        }
    
	    /// <summary>
        /// Represents the column 'PagoTipoID'.
        /// </summary>
        public int PagoTipoID
        {
			// Same int type as PagoTipoRow.PagoTipoID, so the two can be compared or assigned
			// directly with no conversion.
			get { return _pagoTipoID; }
			set { _pagoTipoID = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Total'.
        /// </summary>
        public decimal Total
        {
			// Total, Importe and Cambio are decimal, so base-10 amounts stay exact: 0.10m + 0.20m
			// equals 0.30m, where the double sum would not. They are not nullable, so an amount
			// that was never set reads 0 and cannot be told apart from a real zero.
			get { return _total; }
			set { _total = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Importe'.
        /// </summary>
        public decimal Importe
        {
			// The setter accepts any decimal, negative values included, and this class does not
			// tie Importe, Total and Cambio to one another; any relation between them has to be
			// kept by whoever fills the row.
			get { return _importe; }
			set { _importe = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Cambio'.
        /// </summary>
        public decimal Cambio
        {
			get { return _cambio; }
			set { _cambio = value; }
        }
    	#endregion

		#region Private members
		/// <summary>
		/// With [Serializable], binary serialization writes these private fields by name, so
		/// renaming, removing or retyping one stops data serialized under the old shape from
		/// reading back into this class.
		/// </summary>
		private int _clienteSaldoMovimientoPagoID;
		private int _clienteSaldoMovimientoID;
		private int _pagoTipoID;
		private decimal _total;
		private decimal _importe;
		private decimal _cambio; 
        #endregion
	}
	
	
	/// <summary>
    /// Represents the primary key of 'ClienteSaldoMovimientoPago'. 
	/// </summary>
	[global::System.Serializable]
	public partial class ClienteSaldoMovimientoPagoRowKey
	{
        #region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'ClienteSaldoMovimientoPagoID'.
        /// </summary>
        public int ClienteSaldoMovimientoPagoID
        {
			// The key class copies only the identifier column, so a key can be built from a row
			// with a single assignment and used where the full row is not needed.
			get { return _clienteSaldoMovimientoPagoID; }
			set { _clienteSaldoMovimientoPagoID = value; }
        }
    	#endregion			

		#region Private members
		private int _clienteSaldoMovimientoPagoID; 
        #endregion
    }

	/// <summary>
	/// Represents a row in 'ClienteServicioBono'. 
	/// </summary>
	[global::System.Serializable]
    public partial class ClienteServicioBonoRow
	{
		#region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'ClienteServicioBonoID'.
        /// </summary>
        public int ClienteServicioBonoID
        {
			// Same int type as ClienteServicioBonoRowKey.ClienteServicioBonoID; the two must stay
			// in step.
			get { return _clienteServicioBonoID; }
			set { _clienteServicioBonoID = value; }
        }
    
	    /// <summary>
        /// Represents the column 'ClienteID'.
        /// </summary>
        public global::System.Guid ClienteID
        {
			// A Guid cannot be null, so this property has no state that means "not set"; the
			// caller has to assign it before the row is stored.
			get { return _clienteID; }
			set { _clienteID = value; }
        }
    
	    /// <summary>
        /// Represents the column 'ServicioID'.
        /// </summary>
        public long? ServicioID
        {
			// Nullable, so a record may carry no service at all. Read it through HasValue or
			// GetValueOrDefault, because .Value on an empty long? throws
			// InvalidOperationException. The long type matches ItemRow.ServicioID.
			get { return _servicioID; }
			set { _servicioID = value; }
        }
    
	    /// <summary>
        /// Represents the column 'BonoID'.
        /// </summary>
        public long BonoID
        {
			// Not nullable here, while ItemRow.BonoID is long?. Copying from an item therefore
			// needs .Value or an explicit cast, and either one throws InvalidOperationException
			// when the item has no BonoID.
			get { return _bonoID; }
			set { _bonoID = value; }
        }
    
	    /// <summary>
        /// Represents the column 'NumUsos'.
        /// </summary>
        public int NumUsos
        {
			// Both counters are plain ints with no link between them, so nothing stops
			// NumUsosRealizados from exceeding NumUsos. A difference taken from them, such as 10 -
			// 3 = 7, can therefore also come out negative, as 3 - 5 = -2 does.
			get { return _numUsos; }
			set { _numUsos = value; }
        }
    
	    /// <summary>
        /// Represents the column 'NumUsosRealizados'.
        /// </summary>
        public int NumUsosRealizados
        {
			get { return _numUsosRealizados; }
			set { _numUsosRealizados = value; }
        }
    
	    /// <summary>
        /// Represents the column 'FechaCaducidad'.
        /// </summary>
        public global::System.DateTime? FechaCaducidad
        {
			// Nullable date. In C# a comparison such as FechaCaducidad < DateTime.Now is false
			// when FechaCaducidad is null, and so is the opposite comparison, so a null date
			// passes neither test; check HasValue first when that matters.
			get { return _fechaCaducidad; }
			set { _fechaCaducidad = value; }
        }
    
	    /// <summary>
        /// Represents the column 'TicketLineaID'.
        /// </summary>
        public int? TicketLineaID
        {
			// Nullable int, so a record can exist without any TicketLineaID; read it with HasValue
			// or GetValueOrDefault rather than .Value.
			get { return _ticketLineaID; }
			set { _ticketLineaID = value; }
        }
    	#endregion

		#region Private members
		/// <summary>
		/// Serialized by field name like every other backing field in this file; the nullable
		/// fields serialize their null state along with the value.
		/// </summary>
		private int _clienteServicioBonoID;
		private global::System.Guid _clienteID;
		private long? _servicioID;
		private long _bonoID;
		private int _numUsos;
		private int _numUsosRealizados;
		private global::System.DateTime? _fechaCaducidad;
		private int? _ticketLineaID; 
        #endregion
	}
	
	
	/// <summary>
    /// Represents the primary key of 'ClienteServicioBono'. 
	/// </summary>
	[global::System.Serializable]
	public partial class ClienteServicioBonoRowKey
	{
        #region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'ClienteServicioBonoID'.
        /// </summary>
        public int ClienteServicioBonoID
        {
			// Same int type as ClienteServicioBonoRow.ClienteServicioBonoID, so a key can be
			// filled from a row by plain assignment.
			get { return _clienteServicioBonoID; }
			set { _clienteServicioBonoID = value; }
        }
    	#endregion			

		#region Private members
		private int _clienteServicioBonoID; 
        #endregion
    }

	/// <summary>
	/// Represents a row in 'ConsumoProducto'. 
	/// </summary>
	[global::System.Serializable]
    public partial class ConsumoProductoRow
	{
		#region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'ConsumoProductoID'.
        /// </summary>
        public int ConsumoProductoID
        {
			// Same int type as ConsumoProductoRowKey.ConsumoProductoID; keep the two in step.
			get { return _consumoProductoID; }
			set { _consumoProductoID = value; }
        }
    
	    /// <summary>
        /// Represents the column 'EmpleadoID'.
        /// </summary>
        public global::System.Guid EmpleadoID
        {
			// Guid, matching EmpleadoRow.EmpleadoID, so a consumption record can be matched to an
			// employee by direct equality.
			get { return _empleadoID; }
			set { _empleadoID = value; }
        }
    
	    /// <summary>
        /// Represents the column 'FechaHora'.
        /// </summary>
        public global::System.DateTime FechaHora
        {
			// A non-nullable DateTime that was never assigned reads DateTime.MinValue, and that
			// value is stored like any other because the setter does no checking.
			get { return _fechaHora; }
			set { _fechaHora = value; }
        }
    
	    /// <summary>
        /// Represents the column 'ProductoID'.
        /// </summary>
        public long ProductoID
        {
			// long, the same type as ItemRow.ProductoID, but here not nullable; copying from an
			// ItemRow needs .Value, which throws when the item has no ProductoID.
			get { return _productoID; }
			set { _productoID = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Cantidad'.
        /// </summary>
        public int Cantidad
        {
			// Any int is accepted, zero and negative values included, so any sign rule for the
			// quantity has to be kept by whoever fills the row.
			get { return _cantidad; }
			set { _cantidad = value; }
        }
    	#endregion

		#region Private members
		/// <summary>
		/// Backing fields in serialized order of name and type; renaming one changes the serialized
		/// shape of the row.
		/// </summary>
		private int _consumoProductoID;
		private global::System.Guid _empleadoID;
		private global::System.DateTime _fechaHora;
		private long _productoID;
		private int _cantidad; 
        #endregion
	}
	
	
	/// <summary>
    /// Represents the primary key of 'ConsumoProducto'. 
	/// </summary>
	[global::System.Serializable]
	public partial class ConsumoProductoRowKey
	{
        #region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'ConsumoProductoID'.
        /// </summary>
        public int ConsumoProductoID
        {
			get { return _consumoProductoID; }
			set { _consumoProductoID = value; }
        }
    	#endregion			

		#region Private members
		private int _consumoProductoID; 
        #endregion
    }

	/// <summary>
	/// Represents a row in 'Departamento'. 
	/// </summary>
	[global::System.Serializable]
    public partial class DepartamentoRow
	{
		#region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'DepartamentoID'.
        /// </summary>
        public int DepartamentoID
        {
			// int, the same type that EmpleadoComisionRow.DepartamentoID holds as int?, so
			// assigning this value to that one converts implicitly, while the reverse needs
			// .Value.
			get { return _departamentoID; }
			set { _departamentoID = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Nombre'.
        /// </summary>
        public string Nombre
        {
			// Reference-type column: a row built without setting it holds null, so callers that
			// format or compare the name must allow for null.
			get { return _nombre; }
			set { _nombre = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Foto'.
        /// </summary>
        public byte[] Foto
        {
			// The getter returns the stored array itself, not a copy, so writing into the returned
			// bytes changes this row, and an array passed to the setter stays shared with the
			// caller. Clone it with Clone() or Array.Copy when an independent copy is needed.
			get { return _foto; }
			set { _foto = value; }
        }
    	#endregion

		#region Private members
		/// <summary>
		/// The byte[] field is serialized with its full contents, so a large Foto makes every
		/// serialized copy of this row larger too.
		/// </summary>
		private int _departamentoID;
		private string _nombre;
		private byte[] _foto; 
        #endregion
	}
	
	
	/// <summary>
    /// Represents the primary key of 'Departamento'. 
	/// </summary>
	[global::System.Serializable]
	public partial class DepartamentoRowKey
	{
        #region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'DepartamentoID'.
        /// </summary>
        public int DepartamentoID
        {
			// Same int type as DepartamentoRow.DepartamentoID.
			get { return _departamentoID; }
			set { _departamentoID = value; }
        }
    	#endregion			

		#region Private members
		private int _departamentoID; 
        #endregion
    }

	/// <summary>
	/// Represents a row in 'Empleado'. 
	/// </summary>
	[global::System.Serializable]
    public partial class EmpleadoRow
	{
		#region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'EmpleadoID'.
        /// </summary>
        public global::System.Guid EmpleadoID
        {
			// Guid key that the other row classes in this file hold as Guid, except
			// EmpleadoHorarioRow, which holds Guid?; comparing against that one lifts to a
			// nullable comparison that is false when it is null.
			get { return _empleadoID; }
			set { _empleadoID = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Nombre'.
        /// </summary>
        public string Nombre
        {
			// Nombre, Apellidos and Apodo are independent strings, each null until set; any full
			// name built from them has to cope with any of the three being missing.
			get { return _nombre; }
			set { _nombre = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Apellidos'.
        /// </summary>
        public string Apellidos
        {
			get { return _apellidos; }
			set { _apellidos = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Apodo'.
        /// </summary>
        public string Apodo
        {
			get { return _apodo; }
			set { _apodo = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Nif'.
        /// </summary>
        public string Nif
        {
			// Identity and contact numbers are kept as text exactly as given, so leading zeros and
			// letters survive, and no format or checksum is checked in this class.
			get { return _nif; }
			set { _nif = value; }
        }
    
	    /// <summary>
        /// Represents the column 'NumSegSocial'.
        /// </summary>
        public string NumSegSocial
        {
			get { return _numSegSocial; }
			set { _numSegSocial = value; }
        }
    
	    /// <summary>
        /// Represents the column 'FechaNacimiento'.
        /// </summary>
        public global::System.DateTime? FechaNacimiento
        {
			// Nullable date. A value computed from it, such as FechaNacimiento.Value.Year, throws
			// InvalidOperationException when no date is stored, so test HasValue first.
			get { return _fechaNacimiento; }
			set { _fechaNacimiento = value; }
        }
    
	    /// <summary>
        /// Represents the column 'TelefonoFijo'.
        /// </summary>
        public string TelefonoFijo
        {
			get { return _telefonoFijo; }
			set { _telefonoFijo = value; }
        }
    
	    /// <summary>
        /// Represents the column 'TelefonoMovil'.
        /// </summary>
        public string TelefonoMovil
        {
			get { return _telefonoMovil; }
			set { _telefonoMovil = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Email'.
        /// </summary>
        public string Email
        {
			get { return _email; }
			set { _email = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Domicilio'.
        /// </summary>
        public string Domicilio
        {
			get { return _domicilio; }
			set { _domicilio = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Municipio'.
        /// </summary>
        public string Municipio
        {
			// Address fields are free text with no format rule in this class; Cp is a string, so a
			// postcode with leading zeros keeps them.
			get { return _municipio; }
			set { _municipio = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Cp'.
        /// </summary>
        public string Cp
        {
			get { return _cp; }
			set { _cp = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Provincia'.
        /// </summary>
        public string Provincia
        {
			get { return _provincia; }
			set { _provincia = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Foto'.
        /// </summary>
        public byte[] Foto
        {
			// Shares its array with the caller in the same way as DepartamentoRow.Foto: the getter
			// hands out the stored reference, not a copy.
			get { return _foto; }
			set { _foto = value; }
        }
    
	    /// <summary>
        /// Represents the column 'EsCliente'.
        /// </summary>
        public bool? EsCliente
        {
			// bool? has three states, so if (row.EsCliente) does not compile. row.EsCliente ==
			// true treats null as false, while row.EsCliente != false treats null as true; choose
			// the one that fits before branching.
			get { return _esCliente; }
			set { _esCliente = value; }
        }
    
	    /// <summary>
        /// Represents the column 'PerfilSeguridadID'.
        /// </summary>
        public int PerfilSeguridadID
        {
			// Non-nullable int, so every employee row carries a PerfilSeguridadID, reading 0 when
			// the caller never set one.
			get { return _perfilSeguridadID; }
			set { _perfilSeguridadID = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Password'.
        /// </summary>
        public string Password
        {
			// Returned exactly as it was set: this class does not transform the string in any way,
			// and it is part of the row's serialized fields like any other column.
			get { return _password; }
			set { _password = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Saldo'.
        /// </summary>
        public decimal? Saldo
        {
			// Nullable decimal. Arithmetic on it is lifted, so Saldo + 5m is null when Saldo is
			// null and 15m when Saldo is 10m; use GetValueOrDefault() to treat a missing balance
			// as 0 instead.
			get { return _saldo; }
			set { _saldo = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Codigo'.
        /// </summary>
        public string Codigo
        {
			// Free text with no uniqueness or format check here, the same as EmpresaRow.Codigo.
			get { return _codigo; }
			set { _codigo = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Sexo'.
        /// </summary>
        public bool Sexo
        {
			// Plain bool that reads false when unset; what true and false stand for is not defined
			// in this class.
			get { return _sexo; }
			set { _sexo = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Activo'.
        /// </summary>
        public bool Activo
        {
			// Activo and Eliminado are separate flags, and the class enforces no combination
			// between them, so a row can be both active and flagged as deleted unless the caller
			// prevents it.
			get { return _activo; }
			set { _activo = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Eliminado'.
        /// </summary>
        public bool Eliminado
        {
			get { return _eliminado; }
			set { _eliminado = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Color'.
        /// </summary>
        public string Color
        {
			// Stored as a string with no format check, so any parsing into a drawing colour
			// happens outside this class and must cope with null or unreadable text.
			get { return _color; }
			set { _color = value; }
        }
    	#endregion

		#region Private members
		/// <summary>
		/// Backing fields for the employee row; binary serialization writes every one of them by
		/// name, including _password and the _foto bytes.
		/// </summary>
		private global::System.Guid _empleadoID;
		private string _nombre;
		private string _apellidos;
		private string _apodo;
		private string _nif;
		private string _numSegSocial;
		private global::System.DateTime? _fechaNacimiento;
		private string _telefonoFijo;
		private string _telefonoMovil;
		private string _email;
		private string _domicilio;
		private string _municipio;
		private string _cp;
		private string _provincia;
		private byte[] _foto;
		private bool? _esCliente;
		private int _perfilSeguridadID;
		private string _password;
		private decimal? _saldo;
		private string _codigo;
		private bool _sexo;
		private bool _activo;
		private bool _eliminado;
		private string _color; 
        #endregion
	}
	
	
	/// <summary>
    /// Represents the primary key of 'Empleado'. 
	/// </summary>
	[global::System.Serializable]
	public partial class EmpleadoRowKey
	{
        #region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'EmpleadoID'.
        /// </summary>
        public global::System.Guid EmpleadoID
        {
			// Same Guid type as EmpleadoRow.EmpleadoID.
			get { return _empleadoID; }
			set { _empleadoID = value; }
        }
    	#endregion			

		#region Private members
		private global::System.Guid _empleadoID; 
        #endregion
    }

	/// <summary>
	/// Represents a row in 'EmpleadoAsistencia'. 
	/// </summary>
	[global::System.Serializable]
    public partial class EmpleadoAsistenciaRow
	{
		#region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'EmpleadoAsistenciaID'.
        /// </summary>
        public int EmpleadoAsistenciaID
        {
			// Same int type as EmpleadoAsistenciaRowKey.EmpleadoAsistenciaID.
			get { return _empleadoAsistenciaID; }
			set { _empleadoAsistenciaID = value; }
        }
    
	    /// <summary>
        /// Represents the column 'EmpleadoID'.
        /// </summary>
        public global::System.Guid EmpleadoID
        {
			get { return _empleadoID; }
			set { _empleadoID = value; }
        }
    
	    /// <summary>
        /// Represents the column 'FechaEntrada'.
        /// </summary>
        public global::System.DateTime FechaEntrada
        {
			// FechaEntrada is always present, while FechaSalida is nullable. FechaSalida -
			// FechaEntrada is a lifted operation that yields TimeSpan?: entering at 09:00 and
			// leaving at 13:30 gives 04:30, and it gives null while FechaSalida is still unset.
			get { return _fechaEntrada; }
			set { _fechaEntrada = value; }
        }
    
	    /// <summary>
        /// Represents the column 'FechaSalida'.
        /// </summary>
        public global::System.DateTime? FechaSalida
        {
			// Nothing here checks that FechaSalida comes after FechaEntrada, so a difference taken
			// from the two can be negative; a leave time of 08:00 against an entry at 09:00 gives
			// -01:00.
			get { return _fechaSalida; }
			set { _fechaSalida = value; }
        }
    	#endregion

		#region Private members
		/// <summary>
		/// The nullable _fechaSalida serializes its null state along with the value, so a row read
		/// back keeps whether the exit time was unset.
		/// </summary>
		private int _empleadoAsistenciaID;
		private global::System.Guid _empleadoID;
		private global::System.DateTime _fechaEntrada;
		private global::System.DateTime? _fechaSalida; 
        #endregion
	}
	
	
	/// <summary>
    /// Represents the primary key of 'EmpleadoAsistencia'. 
	/// </summary>
	[global::System.Serializable]
	public partial class EmpleadoAsistenciaRowKey
	{
        #region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'EmpleadoAsistenciaID'.
        /// </summary>
        public int EmpleadoAsistenciaID
        {
			get { return _empleadoAsistenciaID; }
			set { _empleadoAsistenciaID = value; }
        }
    	#endregion			

		#region Private members
		private int _empleadoAsistenciaID; 
        #endregion
    }

	/// <summary>
	/// Represents a row in 'EmpleadoComision'. 
	/// </summary>
	[global::System.Serializable]
    public partial class EmpleadoComisionRow
	{
		#region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'EmpleadoComisionID'.
        /// </summary>
        public int EmpleadoComisionID
        {
			// Same int type as EmpleadoComisionRowKey.EmpleadoComisionID.
			get { return _empleadoComisionID; }
			set { _empleadoComisionID = value; }
        }
    
	    /// <summary>
        /// Represents the column 'EmpleadoID'.
        /// </summary>
        public global::System.Guid EmpleadoID
        {
			get { return _empleadoID; }
			set { _empleadoID = value; }
        }
    
	    /// <summary>
        /// Represents the column 'DepartamentoID'.
        /// </summary>
        public int? DepartamentoID
        {
			// Nullable, so a commission record may apply to no department; filter with HasValue
			// instead of comparing against 0.
			get { return _departamentoID; }
			set { _departamentoID = value; }
        }
    
	    /// <summary>
        /// Represents the column 'ImporteMinimo'.
        /// </summary>
        public decimal? ImporteMinimo
        {
			// Nullable decimal. Comparing it with an amount, such as ImporteMinimo <= 50m, is
			// false when ImporteMinimo is null, so a missing minimum fails that test.
			get { return _importeMinimo; }
			set { _importeMinimo = value; }
        }
    
	    /// <summary>
        /// Represents the column 'PorcProducto'.
        /// </summary>
        public double? PorcProducto
        {
			// The percentages are double? while the amounts in this file are decimal. C# has no
			// implicit conversion between double and decimal, so combining them needs an explicit
			// cast such as (decimal)PorcProducto.Value, which throws OverflowException for NaN or
			// infinity. The scale of the stored percentage is not defined here.
			get { return _porcProducto; }
			set { _porcProducto = value; }
        }
    
	    /// <summary>
        /// Represents the column 'PorcServicio'.
        /// </summary>
        public double? PorcServicio
        {
			// Independent of PorcProducto: either percentage may be null while the other holds a
			// value.
			get { return _porcServicio; }
			set { _porcServicio = value; }
        }
    	#endregion

		#region Private members
		/// <summary>
		/// Mixed double and decimal backing fields; each keeps its own type when serialized.
		/// </summary>
		private int _empleadoComisionID;
		private global::System.Guid _empleadoID;
		private int? _departamentoID;
		private decimal? _importeMinimo;
		private double? _porcProducto;
		private double? _porcServicio; 
        #endregion
	}
	
	
	/// <summary>
    /// Represents the primary key of 'EmpleadoComision'. 
	/// </summary>
	[global::System.Serializable]
	public partial class EmpleadoComisionRowKey
	{
        #region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'EmpleadoComisionID'.
        /// </summary>
        public int EmpleadoComisionID
        {
			// Same int type as EmpleadoComisionRow.EmpleadoComisionID.
			get { return _empleadoComisionID; }
			set { _empleadoComisionID = value; }
        }
    	#endregion			

		#region Private members
		private int _empleadoComisionID; 
        #endregion
    }

	/// <summary>
	/// Represents a row in 'EmpleadoHorario'. 
	/// </summary>
	[global::System.Serializable]
    public partial class EmpleadoHorarioRow
	{
		#region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'EmpleadoHorarioID'.
        /// </summary>
        public int EmpleadoHorarioID
        {
			// Same int type as EmpleadoHorarioRowKey.EmpleadoHorarioID.
			get { return _empleadoHorarioID; }
			set { _empleadoHorarioID = value; }
        }
    
	    /// <summary>
        /// Represents the column 'EmpleadoID'.
        /// </summary>
        public global::System.Guid? EmpleadoID
        {
			// The only EmpleadoID in this file that is Guid?, so a schedule row may have no
			// employee. Comparing it with a Guid is a lifted comparison that is false when it is
			// null, and .Value throws in that case.
			get { return _empleadoID; }
			set { _empleadoID = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Dia'.
        /// </summary>
        public int Dia
        {
			// Plain int with no range check, and the meaning of its values is not defined in this
			// class.
			get { return _dia; }
			set { _dia = value; }
        }
    
	    /// <summary>
        /// Represents the column 'HoraInicio'.
        /// </summary>
        public global::System.DateTime HoraInicio
        {
			// HoraInicio and HoraFin are full DateTime values, so comparing them compares the date
			// part as well. Two values with the same clock time on different dates are unequal;
			// compare .TimeOfDay when only the time matters.
			get { return _horaInicio; }
			set { _horaInicio = value; }
        }
    
	    /// <summary>
        /// Represents the column 'HoraFin'.
        /// </summary>
        public global::System.DateTime HoraFin
        {
			// The class does not check that HoraFin is later than HoraInicio.
			get { return _horaFin; }
			set { _horaFin = value; }
        }
    
	    /// <summary>
        /// Represents the column 'HoraInicio2'.
        /// </summary>
        public global::System.DateTime? HoraInicio2
        {
			// The second pair is nullable, and HoraInicio2 and HoraFin2 can each be null without
			// the other; nothing here requires them to be set or cleared together.
			get { return _horaInicio2; }
			set { _horaInicio2 = value; }
        }
    
	    /// <summary>
        /// Represents the column 'HoraFin2'.
        /// </summary>
        public global::System.DateTime? HoraFin2
        {
			get { return _horaFin2; }
			set { _horaFin2 = value; }
        }
    	#endregion

		#region Private members
		/// <summary>
		/// Backing fields for a schedule row, serialized by name; the nullable fields keep their
		/// null state.
		/// </summary>
		private int _empleadoHorarioID;
		private global::System.Guid? _empleadoID;
		private int _dia;
		private global::System.DateTime _horaInicio;
		private global::System.DateTime _horaFin;
		private global::System.DateTime? _horaInicio2;
		private global::System.DateTime? _horaFin2; 
        #endregion
	}
	
	
	/// <summary>
    /// Represents the primary key of 'EmpleadoHorario'. 
	/// </summary>
	[global::System.Serializable]
	public partial class EmpleadoHorarioRowKey
	{
        #region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'EmpleadoHorarioID'.
        /// </summary>
        public int EmpleadoHorarioID
        {
			// Same int type as EmpleadoHorarioRow.EmpleadoHorarioID.
			get { return _empleadoHorarioID; }
			set { _empleadoHorarioID = value; }
        }
    	#endregion			

		#region Private members
		private int _empleadoHorarioID; 
        #endregion
    }

	/// <summary>
	/// Represents a row in 'EmpleadoSaldoMovimiento'. 
	/// </summary>
	[global::System.Serializable]
    public partial class EmpleadoSaldoMovimientoRow
	{
		#region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'EmpleadoSaldoMovimientoID'.
        /// </summary>
        public int EmpleadoSaldoMovimientoID
        {
			// Same int type as EmpleadoSaldoMovimientoRowKey.EmpleadoSaldoMovimientoID.
			get { return _empleadoSaldoMovimientoID; }
			set { _empleadoSaldoMovimientoID = value; }
        }
    
	    /// <summary>
        /// Represents the column 'EmpleadoID'.
        /// </summary>
        public global::System.Guid EmpleadoID
        {
			// Guid, matching EmpleadoRow.EmpleadoID, so movements can be grouped per employee by
			// plain equality.
			get { return _empleadoID; }
			set { _empleadoID = value; }
        }
    
	    /// <summary>
        /// Represents the column 'FechaHora'.
        /// </summary>
        public global::System.DateTime FechaHora
        {
			get { return _fechaHora; }
			set { _fechaHora = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Importe'.
        /// </summary>
        public decimal Importe
        {
			// Non-nullable decimal that accepts any sign; this class does not update
			// EmpleadoRow.Saldo when it is set.
			get { return _importe; }
			set { _importe = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Basecalculo'.
        /// </summary>
        public decimal? Basecalculo
        {
			// Nullable decimal kept apart from Importe; nothing here derives one from the other.
			get { return _basecalculo; }
			set { _basecalculo = value; }
        }
    
	    /// <summary>
        /// Represents the column 'EmpleadoSaldoMovimientoConceptoID'.
        /// </summary>
        public int EmpleadoSaldoMovimientoConceptoID
        {
			// int id of an EmpleadoSaldoMovimientoConceptoRow, alongside the free-text Concepto.
			// The class does not keep the two consistent, so they can describe different things.
			get { return _empleadoSaldoMovimientoConceptoID; }
			set { _empleadoSaldoMovimientoConceptoID = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Concepto'.
        /// </summary>
        public string Concepto
        {
			get { return _concepto; }
			set { _concepto = value; }
        }
    
	    /// <summary>
        /// Represents the column 'TicketID'.
        /// </summary>
        public int? TicketID
        {
			// Nullable, so a movement may have no ticket; read it with HasValue or
			// GetValueOrDefault rather than .Value.
			get { return _ticketID; }
			set { _ticketID = value; }
        }
    	#endregion

		#region Private members
		/// <summary>
		/// Backing fields for a balance movement, serialized by name.
		/// </summary>
		private int _empleadoSaldoMovimientoID;
		private global::System.Guid _empleadoID;
		private global::System.DateTime _fechaHora;
		private decimal _importe;
		private decimal? _basecalculo;
		private int _empleadoSaldoMovimientoConceptoID;
		private string _concepto;
		private int? _ticketID; 
        #endregion
	}
	
	
	/// <summary>
    /// Represents the primary key of 'EmpleadoSaldoMovimiento'. 
	/// </summary>
	[global::System.Serializable]
	public partial class EmpleadoSaldoMovimientoRowKey
	{
        #region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'EmpleadoSaldoMovimientoID'.
        /// </summary>
        public int EmpleadoSaldoMovimientoID
        {
			// Same int type as EmpleadoSaldoMovimientoRow.EmpleadoSaldoMovimientoID.
			get { return _empleadoSaldoMovimientoID; }
			set { _empleadoSaldoMovimientoID = value; }
        }
    	#endregion			

		#region Private members
		private int _empleadoSaldoMovimientoID; 
        #endregion
    }

	/// <summary>
	/// Represents a row in 'EmpleadoSaldoMovimientoConcepto'. 
	/// </summary>
	[global::System.Serializable]
    public partial class EmpleadoSaldoMovimientoConceptoRow
	{
		#region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'EmpleadoSaldoMovimientoConceptoID'.
        /// </summary>
        public int EmpleadoSaldoMovimientoConceptoID
        {
			// int key that EmpleadoSaldoMovimientoRow.EmpleadoSaldoMovimientoConceptoID refers to
			// with the same type.
			get { return _empleadoSaldoMovimientoConceptoID; }
			set { _empleadoSaldoMovimientoConceptoID = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Nombre'.
        /// </summary>
        public string Nombre
        {
			// Null until set, and no uniqueness between rows is checked here.
			get { return _nombre; }
			set { _nombre = value; }
        }
    	#endregion

		#region Private members
		private int _empleadoSaldoMovimientoConceptoID;
		private string _nombre; 
        #endregion
	}
	
	
	/// <summary>
    /// Represents the primary key of 'EmpleadoSaldoMovimientoConcepto'. 
	/// </summary>
	[global::System.Serializable]
	public partial class EmpleadoSaldoMovimientoConceptoRowKey
	{
        #region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'EmpleadoSaldoMovimientoConceptoID'.
        /// </summary>
        public int EmpleadoSaldoMovimientoConceptoID
        {
			// Same int type as
			// EmpleadoSaldoMovimientoConceptoRow.EmpleadoSaldoMovimientoConceptoID.
			get { return _empleadoSaldoMovimientoConceptoID; }
			set { _empleadoSaldoMovimientoConceptoID = value; }
        }
    	#endregion			

		#region Private members
		private int _empleadoSaldoMovimientoConceptoID; 
        #endregion
    }

	/// <summary>
	/// Represents a row in 'EmpleadoVacacion'. 
	/// </summary>
	[global::System.Serializable]
    public partial class EmpleadoVacacionRow
	{
		#region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'EmpleadoVacacionID'.
        /// </summary>
        public int EmpleadoVacacionID
        {
			// Same int type as EmpleadoVacacionRowKey.EmpleadoVacacionID.
			get { return _empleadoVacacionID; }
			set { _empleadoVacacionID = value; }
        }
    
	    /// <summary>
        /// Represents the column 'EmpleadoID'.
        /// </summary>
        public global::System.Guid EmpleadoID
        {
			// Guid, matching EmpleadoRow.EmpleadoID.
			get { return _empleadoID; }
			set { _empleadoID = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Fecha'.
        /// </summary>
        public global::System.DateTime Fecha
        {
			// A full DateTime, so a stored time of day takes part in comparisons. Matching against
			// a calendar day is safer with Fecha.Date == day.Date, because 10:00 and 00:00 on the
			// same day are otherwise unequal.
			get { return _fecha; }
			set { _fecha = value; }
        }
    	#endregion

		#region Private members
		/// <summary>
		/// Backing fields for a holiday row, serialized by name.
		/// </summary>
		private int _empleadoVacacionID;
		private global::System.Guid _empleadoID;
		private global::System.DateTime _fecha; 
        #endregion
	}
	
	
	/// <summary>
    /// Represents the primary key of 'EmpleadoVacacion'. 
	/// </summary>
	[global::System.Serializable]
	public partial class EmpleadoVacacionRowKey
	{
        #region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'EmpleadoVacacionID'.
        /// </summary>
        public int EmpleadoVacacionID
        {
			// Same int type as EmpleadoVacacionRow.EmpleadoVacacionID.
			get { return _empleadoVacacionID; }
			set { _empleadoVacacionID = value; }
        }
    	#endregion			

		#region Private members
		private int _empleadoVacacionID; 
        #endregion
    }

	/// <summary>
	/// Represents a row in 'Empresa'. 
	/// </summary>
	[global::System.Serializable]
    public partial class EmpresaRow
	{
		#region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'EmpresaID'.
        /// </summary>
        public global::System.Guid EmpresaID
        {
			// Guid key with no null state, so it has to be assigned before the row is stored.
			get { return _empresaID; }
			set { _empresaID = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Nombre'.
        /// </summary>
        public string Nombre
        {
			get { return _nombre; }
			set { _nombre = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Direccion'.
        /// </summary>
        public string Direccion
        {
			// Address parts are separate free-text strings, each null until set.
			get { return _direccion; }
			set { _direccion = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Poblacion'.
        /// </summary>
        public string Poblacion
        {
			get { return _poblacion; }
			set { _poblacion = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Ciudad'.
        /// </summary>
        public string Ciudad
        {
			get { return _ciudad; }
			set { _ciudad = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Cp'.
        /// </summary>
        public string Cp
        {
			get { return _cp; }
			set { _cp = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Cif'.
        /// </summary>
        public string Cif
        {
			// Cif is text, so leading zeros and letters are kept exactly as given, and no format
			// check is made here.
			get { return _cif; }
			set { _cif = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Telefono'.
        /// </summary>
        public string Telefono
        {
			get { return _telefono; }
			set { _telefono = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Codigo'.
        /// </summary>
        public string Codigo
        {
			get { return _codigo; }
			set { _codigo = value; }
        }
    	#endregion

		#region Private members
		/// <summary>
		/// Backing fields for the company row, serialized by name.
		/// </summary>
		private global::System.Guid _empresaID;
		private string _nombre;
		private string _direccion;
		private string _poblacion;
		private string _ciudad;
		private string _cp;
		private string _cif;
		private string _telefono;
		private string _codigo; 
        #endregion
	}
	
	
	/// <summary>
    /// Represents the primary key of 'Empresa'. 
	/// </summary>
	[global::System.Serializable]
	public partial class EmpresaRowKey
	{
        #region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'EmpresaID'.
        /// </summary>
        public global::System.Guid EmpresaID
        {
			// Same Guid type as EmpresaRow.EmpresaID.
			get { return _empresaID; }
			set { _empresaID = value; }
        }
    	#endregion			

		#region Private members
		private global::System.Guid _empresaID; 
        #endregion
    }

	/// <summary>
	/// Represents a row in 'FichaTecnicoConcepto'. 
	/// </summary>
	[global::System.Serializable]
    public partial class FichaTecnicoConceptoRow
	{
		#region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'FichaTecnicoConceptoID'.
        /// </summary>
        public int FichaTecnicoConceptoID
        {
			// Same int type as FichaTecnicoConceptoRowKey.FichaTecnicoConceptoID.
			get { return _fichaTecnicoConceptoID; }
			set { _fichaTecnicoConceptoID = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Nombre'.
        /// </summary>
        public string Nombre
        {
			get { return _nombre; }
			set { _nombre = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Automatico'.
        /// </summary>
        public bool? Automatico
        {
			// bool? with three states, so if (row.Automatico) does not compile; compare with ==
			// true, which treats null as false, or test HasValue.
			get { return _automatico; }
			set { _automatico = value; }
        }
    	#endregion

		#region Private members
		/// <summary>
		/// Backing fields serialized by name; the bool? field keeps its null state.
		/// </summary>
		private int _fichaTecnicoConceptoID;
		private string _nombre;
		private bool? _automatico; 
        #endregion
	}
	
	
	/// <summary>
    /// Represents the primary key of 'FichaTecnicoConcepto'. 
	/// </summary>
	[global::System.Serializable]
	public partial class FichaTecnicoConceptoRowKey
	{
        #region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'FichaTecnicoConceptoID'.
        /// </summary>
        public int FichaTecnicoConceptoID
        {
			// Same int type as FichaTecnicoConceptoRow.FichaTecnicoConceptoID.
			get { return _fichaTecnicoConceptoID; }
			set { _fichaTecnicoConceptoID = value; }
        }
    	#endregion			

		#region Private members
		private int _fichaTecnicoConceptoID; 
        #endregion
    }

	/// <summary>
	/// Represents a row in 'Impuesto'. 
	/// </summary>
	[global::System.Serializable]
    public partial class ImpuestoRow
	{
		#region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'ImpuestoID'.
        /// </summary>
        public int ImpuestoID
        {
			// Same int type as ImpuestoRowKey.ImpuestoID.
			get { return _impuestoID; }
			set { _impuestoID = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Nombre'.
        /// </summary>
        public string Nombre
        {
			get { return _nombre; }
			set { _nombre = value; }
        }
    
	    /// <summary>
        /// Represents the column 'PorcIVA'.
        /// </summary>
        public double PorcIVA
        {
			// Non-nullable double. Applying it to a decimal amount needs an explicit cast, such as
			// amount * (decimal)row.PorcIVA, because C# will not mix double and decimal
			// implicitly. The scale of the stored rate is not fixed here.
			get { return _porcIVA; }
			set { _porcIVA = value; }
        }
    
	    /// <summary>
        /// Represents the column 'PorcRE'.
        /// </summary>
        public double PorcRE
        {
			// Same double rules as PorcIVA. Double cannot hold some base-10 fractions such as 0.1
			// exactly, so convert the rate to decimal before any sum that must round-trip exactly.
			get { return _porcRE; }
			set { _porcRE = value; }
        }
    	#endregion

		#region Private members
		/// <summary>
		/// Backing fields for a tax row; the two double rates serialize as doubles.
		/// </summary>
		private int _impuestoID;
		private string _nombre;
		private double _porcIVA;
		private double _porcRE; 
        #endregion
	}
	
	
	/// <summary>
    /// Represents the primary key of 'Impuesto'. 
	/// </summary>
	[global::System.Serializable]
	public partial class ImpuestoRowKey
	{
        #region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'ImpuestoID'.
        /// </summary>
        public int ImpuestoID
        {
			// Same int type as ImpuestoRow.ImpuestoID.
			get { return _impuestoID; }
			set { _impuestoID = value; }
        }
    	#endregion			

		#region Private members
		private int _impuestoID; 
        #endregion
    }

	/// <summary>
	/// Represents a row in 'Item'. 
	/// </summary>
	[global::System.Serializable]
    public partial class ItemRow
	{
		#region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'ItemID'.
        /// </summary>
        public long ItemID
        {
			// long key, referred to by ItemTarifaRow.ItemID with the same type.
			get { return _itemID; }
			set { _itemID = value; }
        }
    
	    /// <summary>
        /// Represents the column 'ProductoID'.
        /// </summary>
        public long? ProductoID
        {
			// ProductoID, ServicioID and BonoID are all nullable, and nothing here requires
			// exactly one to be set. Code that tells the kind apart has to test HasValue on each:
			// ProductoID 5 with the other two null has only a product.
			get { return _productoID; }
			set { _productoID = value; }
        }
    
	    /// <summary>
        /// Represents the column 'ServicioID'.
        /// </summary>
        public long? ServicioID
        {
			// long? like ClienteServicioBonoRow.ServicioID, so those two can be compared directly,
			// with the comparison false when either is null.
			get { return _servicioID; }
			set { _servicioID = value; }
        }
    
	    /// <summary>
        /// Represents the column 'BonoID'.
        /// </summary>
        public long? BonoID
        {
			// long? here, but long in ClienteServicioBonoRow, so copying from this property into
			// that one needs .Value, which throws when this item has no BonoID.
			get { return _bonoID; }
			set { _bonoID = value; }
        }
    	#endregion

		#region Private members
		/// <summary>
		/// Backing fields for an item row; the nullable ids serialize with their null state.
		/// </summary>
		private long _itemID;
		private long? _productoID;
		private long? _servicioID;
		private long? _bonoID; 
        #endregion
	}
	
	
	/// <summary>
    /// Represents the primary key of 'Item'. 
	/// </summary>
	[global::System.Serializable]
	public partial class ItemRowKey
	{
        #region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'ItemID'.
        /// </summary>
        public long ItemID
        {
			// Same long type as ItemRow.ItemID.
			get { return _itemID; }
			set { _itemID = value; }
        }
    	#endregion			

		#region Private members
		private long _itemID; 
        #endregion
    }

	/// <summary>
	/// Represents a row in 'ItemTarifa'. 
	/// </summary>
	[global::System.Serializable]
    public partial class ItemTarifaRow
	{
		#region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'ItemTarifaID'.
        /// </summary>
        public int ItemTarifaID
        {
			// Same int type as ItemTarifaRowKey.ItemTarifaID.
			get { return _itemTarifaID; }
			set { _itemTarifaID = value; }
        }
    
	    /// <summary>
        /// Represents the column 'ItemID'.
        /// </summary>
        public long ItemID
        {
			// long, matching ItemRow.ItemID. Putting it into an int needs an explicit cast, and an
			// unchecked cast of a value above 2,147,483,647 wraps to a negative number instead of
			// failing.
			get { return _itemID; }
			set { _itemID = value; }
        }
    
	    /// <summary>
        /// Represents the column 'TarifaID'.
        /// </summary>
        public int TarifaID
        {
			// int TarifaID with no check here that a matching record exists.
			get { return _tarifaID; }
			set { _tarifaID = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Pvp'.
        /// </summary>
        public decimal Pvp
        {
			// Non-nullable decimal price; an unset price reads 0m, and any sign is accepted.
			get { return _pvp; }
			set { _pvp = value; }
        }
    	#endregion

		#region Private members
		/// <summary>
		/// Backing fields for a price row, serialized by name.
		/// </summary>
		private int _itemTarifaID;
		private long _itemID;
		private int _tarifaID;
		private decimal _pvp; 
        #endregion
	}
	
	
	/// <summary>
    /// Represents the primary key of 'ItemTarifa'. 
	/// </summary>
	[global::System.Serializable]
	public partial class ItemTarifaRowKey
	{
        #region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'ItemTarifaID'.
        /// </summary>
        public int ItemTarifaID
        {
			// Same int type as ItemTarifaRow.ItemTarifaID.
			get { return _itemTarifaID; }
			set { _itemTarifaID = value; }
        }
    	#endregion			

		#region Private members
		private int _itemTarifaID; 
        #endregion
    }

	/// <summary>
	/// Represents a row in 'Licencias'. 
	/// </summary>
	[global::System.Serializable]
    public partial class LicenciasRow
	{
		#region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'LicenciaID'.
        /// </summary>
        public int LicenciaID
        {
			// Same int type as LicenciasRowKey.LicenciaID.
			get { return _licenciaID; }
			set { _licenciaID = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Licencia'.
        /// </summary>
        public string Licencia
        {
			// Held and returned as the same string with no parsing or checking in this class.
			get { return _licencia; }
			set { _licencia = value; }
        }
    	#endregion

		#region Private members
		/// <summary>
		/// Backing fields for a licence row; the text is serialized as stored.
		/// </summary>
		private int _licenciaID;
		private string _licencia; 
        #endregion
	}
	
	
	/// <summary>
    /// Represents the primary key of 'Licencias'. 
	/// </summary>
	[global::System.Serializable]
	public partial class LicenciasRowKey
	{
        #region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'LicenciaID'.
        /// </summary>
        public int LicenciaID
        {
			// Same int type as LicenciasRow.LicenciaID.
			get { return _licenciaID; }
			set { _licenciaID = value; }
        }
    	#endregion			

		#region Private members
		private int _licenciaID; 
        #endregion
    }

	/// <summary>
	/// Represents a row in 'ListadoPropiedad'. 
	/// </summary>
	[global::System.Serializable]
    public partial class ListadoPropiedadRow
	{
		#region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'ListadoPropiedadID'.
        /// </summary>
        public int ListadoPropiedadID
        {
			// Same int type as ListadoPropiedadRowKey.ListadoPropiedadID.
			get { return _listadoPropiedadID; }
			set { _listadoPropiedadID = value; }
        }
    
	    /// <summary>
        /// Represents the column 'NombrePropiedadMostrar'.
        /// </summary>
        public string NombrePropiedadMostrar
        {
			// NombrePropiedadMostrar and NombrePropiedadTabla are separate strings with no link
			// enforced here; either can be null.
			get { return _nombrePropiedadMostrar; }
			set { _nombrePropiedadMostrar = value; }
        }
    
	    /// <summary>
        /// Represents the column 'NombrePropiedadTabla'.
        /// </summary>
        public string NombrePropiedadTabla
        {
			get { return _nombrePropiedadTabla; }
			set { _nombrePropiedadTabla = value; }
        }
    
	    /// <summary>
        /// Represents the column 'ListadoID'.
        /// </summary>
        public int ListadoID
        {
			// int, the same type as ListadosRow.ListadoID, so rows can be grouped under their
			// listing by plain equality.
			get { return _listadoID; }
			set { _listadoID = value; }
        }
    	#endregion

		#region Private members
		/// <summary>
		/// Backing fields for a listing-property row, serialized by name.
		/// </summary>
		private int _listadoPropiedadID;
		private string _nombrePropiedadMostrar;
		private string _nombrePropiedadTabla;
		private int _listadoID; 
        #endregion
	}
	
	
	/// <summary>
    /// Represents the primary key of 'ListadoPropiedad'. 
	/// </summary>
	[global::System.Serializable]
	public partial class ListadoPropiedadRowKey
	{
        #region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'ListadoPropiedadID'.
        /// </summary>
        public int ListadoPropiedadID
        {
			// Same int type as ListadoPropiedadRow.ListadoPropiedadID.
			get { return _listadoPropiedadID; }
			set { _listadoPropiedadID = value; }
        }
    	#endregion			

		#region Private members
		private int _listadoPropiedadID; 
        #endregion
    }

	/// <summary>
	/// Represents a row in 'Listados'. 
	/// </summary>
	[global::System.Serializable]
    public partial class ListadosRow
	{
		#region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'ListadoID'.
        /// </summary>
        public int ListadoID
        {
			// int key that ListadoPropiedadRow.ListadoID refers to with the same type.
			get { return _listadoID; }
			set { _listadoID = value; }
        }
    
	    /// <summary>
        /// Represents the column 'NombreMostrar'.
        /// </summary>
        public string NombreMostrar
        {
			get { return _nombreMostrar; }
			set { _nombreMostrar = value; }
        }
    
	    /// <summary>
        /// Represents the column 'NombreTabla'.
        /// </summary>
        public string NombreTabla
        {
			// Plain string that is stored as given and null until set.
			get { return _nombreTabla; }
			set { _nombreTabla = value; }
        }
    	#endregion

		#region Private members
		/// <summary>
		/// Backing fields for a listing row, serialized by name.
		/// </summary>
		private int _listadoID;
		private string _nombreMostrar;
		private string _nombreTabla; 
        #endregion
	}
	
	
	/// <summary>
    /// Represents the primary key of 'Listados'. 
	/// </summary>
	[global::System.Serializable]
	public partial class ListadosRowKey
	{
        #region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'ListadoID'.
        /// </summary>
        public int ListadoID
        {
			// Same int type as ListadosRow.ListadoID.
			get { return _listadoID; }
			set { _listadoID = value; }
        }
    	#endregion			

		#region Private members
		private int _listadoID; 
        #endregion
    }

	/// <summary>
	/// Represents a row in 'Marca'. 
	/// </summary>
	[global::System.Serializable]
    public partial class MarcaRow
	{
		#region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'MarcaID'.
        /// </summary>
        public global::System.Guid MarcaID
        {
			// Guid key with no null state.
			get { return _marcaID; }
			set { _marcaID = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Nombre'.
        /// </summary>
        public string Nombre
        {
			get { return _nombre; }
			set { _nombre = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Foto'.
        /// </summary>
        public byte[] Foto
        {
			// Same shared-array rule as the other Foto properties: the getter returns the stored
			// byte[] itself.
			get { return _foto; }
			set { _foto = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Descripcion'.
        /// </summary>
        public string Descripcion
        {
			get { return _descripcion; }
			set { _descripcion = value; }
        }
    	#endregion

		#region Private members
		/// <summary>
		/// Backing fields for a brand row; the photo bytes serialize in full.
		/// </summary>
		private global::System.Guid _marcaID;
		private string _nombre;
		private byte[] _foto;
		private string _descripcion; 
        #endregion
	}
	
	
	/// <summary>
    /// Represents the primary key of 'Marca'. 
	/// </summary>
	[global::System.Serializable]
	public partial class MarcaRowKey
	{
        #region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'MarcaID'.
        /// </summary>
        public global::System.Guid MarcaID
        {
			// Same Guid type as MarcaRow.MarcaID.
			get { return _marcaID; }
			set { _marcaID = value; }
        }
    	#endregion			

		#region Private members
		private global::System.Guid _marcaID; 
        #endregion
    }

	/// <summary>
	/// Represents a row in 'Medio'. 
	/// </summary>
	[global::System.Serializable]
    public partial class MedioRow
	{
		#region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'MedioID'.
        /// </summary>
        public short MedioID
        {
			// short, range -32,768 to 32,767. Assigning an int needs an explicit cast, and an
			// unchecked cast of 40000 wraps to -25536.
			get { return _medioID; }
			set { _medioID = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Nombre'.
        /// </summary>
        public string Nombre
        {
			get { return _nombre; }
			set { _nombre = value; }
        }
    	#endregion

		#region Private members
		/// <summary>
		/// The short field serializes as a short, so widening it to int changes the serialized
		/// shape.
		/// </summary>
		private short _medioID;
		private string _nombre; 
        #endregion
	}
	
	
	/// <summary>
    /// Represents the primary key of 'Medio'. 
	/// </summary>
	[global::System.Serializable]
	public partial class MedioRowKey
	{
        #region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'MedioID'.
        /// </summary>
        public short MedioID
        {
			// Also short, matching MedioRow.MedioID, so the explicit-cast rule applies here too.
			get { return _medioID; }
			set { _medioID = value; }
        }
    	#endregion			

		#region Private members
		private short _medioID; 
        #endregion
    }

	/// <summary>
	/// Represents a row in 'PagoTipo'. 
	/// </summary>
	[global::System.Serializable]
    public partial class PagoTipoRow
	{
		#region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'PagoTipoID'.
        /// </summary>
        public int PagoTipoID
        {
			// int key that ClienteSaldoMovimientoPagoRow.PagoTipoID refers to with the same type.
			get { return _pagoTipoID; }
			set { _pagoTipoID = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Nombre'.
        /// </summary>
        public string Nombre
        {
			get { return _nombre; }
			set { _nombre = value; }
        }
    	#endregion

		#region Private members
		/// <summary>
		/// Backing fields for a payment-type row.
		/// </summary>
		private int _pagoTipoID;
		private string _nombre; 
        #endregion
	}
	
	
	/// <summary>
    /// Represents the primary key of 'PagoTipo'. 
	/// </summary>
	[global::System.Serializable]
	public partial class PagoTipoRowKey
	{
        #region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'PagoTipoID'.
        /// </summary>
        public int PagoTipoID
        {
			// Same int type as PagoTipoRow.PagoTipoID.
			get { return _pagoTipoID; }
			set { _pagoTipoID = value; }
        }
    	#endregion			

		#region Private members
		private int _pagoTipoID; 
        #endregion
    }

	/// <summary>
	/// Represents a row in 'ParametroSistema'. 
	/// </summary>
	[global::System.Serializable]
    public partial class ParametroSistemaRow
	{
		#region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'ParametroSistemaID'.
        /// </summary>
        public int ParametroSistemaID
        {
			// Same int type as ParametroSistemaRowKey.ParametroSistemaID.
			get { return _parametroSistemaID; }
			set { _parametroSistemaID = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Nombre'.
        /// </summary>
        public string Nombre
        {
			// Nothing in this class keeps Nombre unique, so two rows can carry the same name.
			get { return _nombre; }
			set { _nombre = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Valor'.
        /// </summary>
        public string Valor
        {
			// Every setting is stored as text, so numeric or boolean use needs parsing by the
			// caller: int.Parse throws FormatException on text such as "abc", while int.TryParse
			// returns false instead.
			get { return _valor; }
			set { _valor = value; }
        }
    	#endregion

		#region Private members
		/// <summary>
		/// Backing fields for a settings row, serialized by name.
		/// </summary>
		private int _parametroSistemaID;
		private string _nombre;
		private string _valor; 
        #endregion
	}
	
	
	/// <summary>
    /// Represents the primary key of 'ParametroSistema'. 
	/// </summary>
	[global::System.Serializable]
	public partial class ParametroSistemaRowKey
	{
        #region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'ParametroSistemaID'.
        /// </summary>
        public int ParametroSistemaID
        {
			// Same int type as ParametroSistemaRow.ParametroSistemaID.
			get { return _parametroSistemaID; }
			set { _parametroSistemaID = value; }
        }
    	#endregion			

		#region Private members
		private int _parametroSistemaID; 
        #endregion
    }


	/// <summary>
	/// Represents a row in 'PedidoProveedor'. 
	/// </summary>
	[global::System.Serializable]
    public partial class PedidoProveedorRow
	{
		#region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'PedidoProveedorID'.
        /// </summary>
        public int PedidoProveedorID
        {
			// Same int type as PedidoProveedorRowKey.PedidoProveedorID.
			get { return _pedidoProveedorID; }
			set { _pedidoProveedorID = value; }
        }
    
	    /// <summary>
        /// Represents the column 'ProveedorID'.
        /// </summary>
        public global::System.Guid ProveedorID
        {
			// Guid supplier id with no null state, so it has to be assigned before storing.
			get { return _proveedorID; }
			set { _proveedorID = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Fecha'.
        /// </summary>
        public global::System.DateTime Fecha
        {
			get { return _fecha; }
			set { _fecha = value; }
        }
    
	    /// <summary>
        /// Represents the column 'BaseImponible'.
        /// </summary>
        public decimal BaseImponible
        {
			// BaseImponible, TotalImpuesto and Total are three independent decimals; this class
			// does not compute Total from the other two, so they stay consistent only if the
			// caller sets them that way.
			get { return _baseImponible; }
			set { _baseImponible = value; }
        }
    
	    /// <summary>
        /// Represents the column 'TotalImpuesto'.
        /// </summary>
        public decimal TotalImpuesto
        {
			get { return _totalImpuesto; }
			set { _totalImpuesto = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Total'.
        /// </summary>
        public decimal Total
        {
			get { return _total; }
			set { _total = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Estado'.
        /// </summary>
        public int Estado
        {
			// Plain int with no named values defined in this class and no range check on set.
			get { return _estado; }
			set { _estado = value; }
        }
    
	    /// <summary>
        /// Represents the column 'FechaEnvio'.
        /// </summary>
        public global::System.DateTime? FechaEnvio
        {
			// Nullable, so an order can exist with no FechaEnvio; Fecha, in contrast, always holds
			// a value.
			get { return _fechaEnvio; }
			set { _fechaEnvio = value; }
        }
    	#endregion

		#region Private members
		/// <summary>
		/// Backing fields for a supplier order, serialized by name.
		/// </summary>
		private int _pedidoProveedorID;
		private global::System.Guid _proveedorID;
		private global::System.DateTime _fecha;
		private decimal _baseImponible;
		private decimal _totalImpuesto;
		private decimal _total;
		private int _estado;
		private global::System.DateTime? _fechaEnvio; 
        #endregion
	}
	
	
	/// <summary>
    /// Represents the primary key of 'PedidoProveedor'. 
	/// </summary>
	[global::System.Serializable]
	public partial class PedidoProveedorRowKey
	{
        #region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'PedidoProveedorID'.
        /// </summary>
        public int PedidoProveedorID
        {
			// Same int type as PedidoProveedorRow.PedidoProveedorID.
			get { return _pedidoProveedorID; }
			set { _pedidoProveedorID = value; }
        }
    	#endregion			

		#region Private members
		private int _pedidoProveedorID; 
        #endregion
    }

	/// <summary>
	/// Represents a row in 'PedidoProveedorEntrada'. 
	/// </summary>
	[global::System.Serializable]
    public partial class PedidoProveedorEntradaRow
	{
		#region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'PedidoEntradaID'.
        /// </summary>
        public int PedidoEntradaID
        {
			// The identifier here and in PedidoProveedorEntradaRowKey is named PedidoEntradaID,
			// not after the class, so use this name when building a key from a row.
			get { return _pedidoEntradaID; }
			set { _pedidoEntradaID = value; }
        }
    
	    /// <summary>
        /// Represents the column 'ProveedorID'.
        /// </summary>
        public global::System.Guid ProveedorID
        {
			get { return _proveedorID; }
			set { _proveedorID = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Fecha'.
        /// </summary>
        public global::System.DateTime Fecha
        {
			get { return _fecha; }
			set { _fecha = value; }
        }
    
	    /// <summary>
        /// Represents the column 'NumFactura'.
        /// </summary>
        public string NumFactura
        {
			// Text, so leading zeros and letters in the number are kept exactly as given.
			get { return _numFactura; }
			set { _numFactura = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Descuento'.
        /// </summary>
        public double? Descuento
        {
			// Nullable double beside decimal totals. Using it on an amount needs .Value or
			// GetValueOrDefault() plus an explicit decimal cast; the scale of the discount is not
			// defined here.
			get { return _descuento; }
			set { _descuento = value; }
        }
    
	    /// <summary>
        /// Represents the column 'BaseImponible'.
        /// </summary>
        public decimal BaseImponible
        {
			// As in PedidoProveedorRow, the three amounts are independent, and no total is derived
			// from the base, tax or Descuento in this class.
			get { return _baseImponible; }
			set { _baseImponible = value; }
        }
    
	    /// <summary>
        /// Represents the column 'TotalImpuesto'.
        /// </summary>
        public decimal TotalImpuesto
        {
			get { return _totalImpuesto; }
			set { _totalImpuesto = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Total'.
        /// </summary>
        public decimal Total
        {
			get { return _total; }
			set { _total = value; }
        }
    
	    /// <summary>
        /// Represents the column 'Estado'.
        /// </summary>
        public int Estado
        {
			// Plain int with no named values defined in this class.
			get { return _estado; }
			set { _estado = value; }
        }
    	#endregion

		#region Private members
		/// <summary>
		/// Backing fields for a supplier delivery row, serialized by name.
		/// </summary>
		private int _pedidoEntradaID;
		private global::System.Guid _proveedorID;
		private global::System.DateTime _fecha;
		private string _numFactura;
		private double? _descuento;
		private decimal _baseImponible;
		private decimal _totalImpuesto;
		private decimal _total;
		private int _estado; 
        #endregion
	}
	
	
	/// <summary>
    /// Represents the primary key of 'PedidoProveedorEntrada'. 
	/// </summary>
	[global::System.Serializable]
	public partial class PedidoProveedorEntradaRowKey
	{
        #region Properties

	    /// <summary>
        /// Gets or sets the unique identifier of the record.
        /// Represents the column 'PedidoEntradaID'.
        /// </summary>
        public int PedidoEntradaID
        {
			// Same int type and same PedidoEntradaID name as PedidoProveedorEntradaRow.
			get { return _pedidoEntradaID; }
			set { _pedidoEntradaID = value; }
        }
    	#endregion			

		#region Private members
		private int _pedidoEntradaID; 
        #endregion
    }
}

#pragma warning restore 1591
