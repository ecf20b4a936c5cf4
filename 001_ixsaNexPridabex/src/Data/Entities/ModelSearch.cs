/*
 * Defines plain data holders that have no behaviour beyond get and set. One group carries report
 * and search output; the other is a set of [Serializable] row classes, each paired with a key
 * class that holds only that row's identifier. No method here computes, validates or links values.
 * Relations between records exist only as matching identifier types, such as
 * TicketLineaRow.TicketID and TicketPagoRow.TicketID matching TicketRow.TicketID. Amounts are
 * decimal while percentages and some discounts are double, so arithmetic across the two needs
 * explicit casts.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    /// <summary>
    /// Flat sales history line in which every value is set independently. Nothing recomputes
    /// TotalLinea, TotalImpuesto, TotalPVP or Base from Cantidad, Pvp and PorcImpuesto, so whoever
    /// fills an instance is responsible for keeping those figures consistent.
    /// </summary>
    public class HistorialVentasItem
    {
        // Fields
        private decimal? _base;
        private int _cantidad;
        private string _empleado;
        private DateTime _fechaHora;
        private string _nombre;
        /// <summary>
        /// Percentages are double while money is decimal. C# has no implicit conversion between the
        /// two, so combining them needs a cast, e.g. Pvp * (decimal)PorcImpuesto / 100M.
        /// </summary>
        private double _porcImpuesto;
        private decimal _pvp;
        private decimal _totalImpuesto;
        private decimal _totalLinea;
        private string _departamento;
        private string _categoria;
        private string _clase;
        private string _tipo;
        private string _linea;
        private decimal _totalPVP;
        private double _porcComision;

        // Properties
        public DateTime FechaHora
        {
            get { return _fechaHora; }
            set { _fechaHora = value; }
        }

        public string Nombre
        {
            get { return _nombre; }
            set { _nombre = value; }
        }

        public int Cantidad
        {
            get { return _cantidad; }
            set { _cantidad = value; }
        }

        /// <summary>
        /// Pvp and TotalPVP are separate stored amounts. No code in this class derives either one
        /// from the other or from Cantidad.
        /// </summary>
        public decimal Pvp
        {
            get { return _pvp; }
            set { _pvp = value; }
        }

        public decimal TotalLinea
        {
            get { return _totalLinea; }
            set { _totalLinea = value; }
        }

        public double PorcImpuesto
        {
            get { return _porcImpuesto; }
            set { _porcImpuesto = value; }
        }

        public decimal TotalImpuesto
        {
            get { return _totalImpuesto; }
            set { _totalImpuesto = value; }
        }

        /// <summary>
        /// Base is the only nullable amount in the record. Lifted operators turn any sum with a
        /// null Base into null: for example 10M + Base gives null rather than 10M. Totals must
        /// therefore use Base ?? 0M or GetValueOrDefault() wherever a missing Base should count as
        /// zero.
        /// </summary>
        public decimal? Base
        {
            get { return _base; }
            set { _base = value; }
        }

        /// <summary>
        /// The employee is held as text, not as an identifier, so grouping or filtering by employee
        /// works on the string as stored.
        /// </summary>
        public string Empleado
        {
            get { return _empleado; }
            set { _empleado = value; }
        }

        /// <summary>
        /// Departamento, Categoria, Clase, Tipo and Linea are free text with no link to any row
        /// type in this file. Each is null until assigned.
        /// </summary>
        public string Departamento
        {
            get { return _departamento; }
            set { _departamento = value; }
        }

        public string Categoria
        {
            get { return _categoria; }
            set { _categoria = value; }
        }

        public string Clase
        {
            get { return _clase; }
            set { _clase = value; }
        }

        public string Tipo
        {
            get { return _tipo; }
            set { _tipo = value; }
        }

        public string Linea
        {
            get { return _linea; }
            set { _linea = value; }
        }

        public decimal TotalPVP
        {
            get { return _totalPVP; }
            set { _totalPVP = value; }
        }

        public double PorcComision
        {
            get { return _porcComision; }
            set { _porcComision = value; }
        }
    }

    /// <summary>
    /// Base for per-client rankings, holding the client's identity and ticket count. Each subclass
    /// adds one metric, so a list typed as RankingCLientes can hold either kind.
    /// </summary>
    public class RankingCLientes
    {
        // Fields
        private Guid _clienteID;
        private string _nombre;
        private string _apellidos;
        private int _cantidadTickets;

        // Properties
        public Guid ClientID
        {
            get { return _clienteID; }
            set { _clienteID = value; }
        }

        public string Nombre
        {
            get { return _nombre; }
            set { _nombre = value; }
        }

        public string Apellidos
        {
            get { return _apellidos; }
            set { _apellidos = value; }
        }

        public int CantidadTickets
        {
            get { return _cantidadTickets; }
            set { _cantidadTickets = value; }
        }
    }

    /// <summary>
    /// Adds the client's sales total as a decimal on top of the inherited identity and ticket
    /// count.
    /// </summary>
    public class RankingVentas : RankingCLientes
    {
        // Fields
        private decimal _totalVentasCliente;

        // Properties
        public decimal TotalVentasCliente
        {
            get { return _totalVentasCliente; }
            set { _totalVentasCliente = value; }
        }
    }

    /// <summary>
    /// Adds an attendance figure stored as decimal, unlike the int CantidadTickets in the base. The
    /// int converts implicitly to decimal, so the two can be compared without a cast.
    /// </summary>
    public class RankingAsistencias : RankingCLientes
    {
        // Fields
        private decimal _cantidadAsistencias;

        // Properties
        public decimal CantidadAsistencias
        {
            get { return _cantidadAsistencias; }
            set { _cantidadAsistencias = value; }
        }
    }

    /// <summary>
    /// Search row whose backing fields are public as well as wrapped by properties. Writing a field
    /// or its property changes the same storage, so both paths must be treated as one.
    /// </summary>
    public class CampaignSearchResult
    {
        // Fields
        public int _campaignID;
        public string _estado;
        public int _estadoID;
        public DateTime _fechaCreacion;
        public string _medio;
        public int _medioID;
        public string _nombre;

        // Properties
        public int CampaignID
        {
            get { return _campaignID; }
            set { _campaignID = value; }
        }

        public string Nombre
        {
            get { return _nombre; }
            set { _nombre = value; }
        }

        /// <summary>
        /// The identifier and its display text are stored side by side, and nothing keeps them in
        /// step. Changing MedioID leaves Medio as it was.
        /// </summary>
        public int MedioID
        {
            get { return _medioID; }
            set { _medioID = value; }
        }

        public string Medio
        {
            get { return _medio; }
            set { _medio = value; }
        }

        /// <summary>
        /// EstadoID and Estado follow the same pattern: two independent values, with no lookup
        /// performed here.
        /// </summary>
        public int EstadoID
        {
            get { return _estadoID; }
            set { _estadoID = value; }
        }

        public string Estado
        {
            get { return _estado; }
            set { _estado = value; }
        }

        public DateTime FechaCreacion
        {
            get { return _fechaCreacion; }
            set { _fechaCreacion = value; }
        }
    }

    /// <summary>
    /// Search row built from auto-properties, so its backing storage is generated by the compiler
    /// and cannot be reached directly.
    /// </summary>
    public class PrevisionSearchResult
    {
        public int PrevisionID { get; set; }
        public string Nombre { get; set; }
        public string Descripcion { get; set; }
        public string Estado { get; set; }
        /// <summary>
        /// PagoTarjeta and PagoCredito are independent flags; any combination of the two, including
        /// both true, can be stored.
        /// </summary>
        public bool PagoTarjeta { get; set; }
        public bool PagoCredito { get; set; }
        public decimal CantidadDescuento { get; set; }
        public DateTime FechaCreacion { get; set; }
        /// <summary>
        /// Nothing checks UltimaModificacion against FechaCreacion, so their order depends entirely
        /// on the data source.
        /// </summary>
        public DateTime UltimaModificacion { get; set; }
    }

    /// <summary>
    /// Invoice search row. FacturaID is an int, the same type as TicketRow.FacturaID, which allows
    /// a ticket and an invoice to be matched by value.
    /// </summary>
    public class FacturaSearchResult
    {
        public int FacturaID { get; set; }
        /// <summary>
        /// The client appears only as text (name and tax identifier), with no Guid, so joining
        /// these rows back to client records must go by those strings.
        /// </summary>
        public string Cliente { get; set; }
        public string ClienteNif { get; set; }
        public DateTime FechaHora { get; set; }
        public string Empleado { get; set; }
        /// <summary>
        /// FacturaCode is a string kept apart from the numeric FacturaID. The two are not derived
        /// from each other here.
        /// </summary>
        public string FacturaCode { get; set; }
        public decimal Total { get; set; }
    }

    /// <summary>
    /// Holds three running figures for a till, with every one starting at zero.
    /// </summary>
    public class CajaPuntosInvitacionesDescuentos
    {
        // Fields
        private decimal _puntos;
        private decimal _invitaciones;
        private double _descuentos;

        /// <summary>
        /// Assigns the same zeros the runtime already gives to fields. Every new instance therefore
        /// begins at 0 and can be added to straight away; removing this constructor would not
        /// change the starting values.
        /// </summary>
        public CajaPuntosInvitacionesDescuentos()
        {
            _puntos = 0M;
            _invitaciones = 0M;
            _descuentos = 0.0;
        }

        public decimal Puntos
        {
            get { return _puntos; }
            set { _puntos = value; }
        }

        public decimal Invitaciones
        {
            get { return _invitaciones; }
            set { _invitaciones = value; }
        }

        /// <summary>
        /// Descuentos is double while Puntos and Invitaciones are decimal. Summing Descuentos with
        /// either of them needs an explicit cast.
        /// </summary>
        public double Descuentos
        {
            get { return _descuentos; }
            set { _descuentos = value; }
        }
    }

    /// <summary>
    /// One attendance record per employee entry. HoraEntrada is always a value, whereas HoraSalida
    /// may be absent.
    /// </summary>
    public class HistorialAsistencia
    {
        // Fields
        private DateTime _horaEntrada;
        private DateTime? _horaSalida;
        private Guid _empleadoID;

        // Properties
        public Guid EmpleadoID
        {
            get { return _empleadoID; }
            set { _empleadoID = value; }
        }

        /// <summary>
        /// With HoraSalida null, a lifted comparison such as HoraSalida &gt; HoraEntrada evaluates
        /// to false. A filter written that way silently drops records that have no exit time.
        /// </summary>
        public DateTime? HoraSalida
        {
            get { return _horaSalida; }
            set { _horaSalida = value; }
        }

        public DateTime HoraEntrada
        {
            get { return _horaEntrada; }
            set { _horaEntrada = value; }
        }
    }

    /// <summary>
    /// Quote search row; like CampaignSearchResult, it exposes public fields behind its properties.
    /// </summary>
    public class PresupuestoSearchResult
    {
        // Fields
        public DateTime _fecha;
        public string _nombreCliente;
        public int _presupuestoID;
        public string _presupuestoCode;
        public Guid _clienteID;
        public decimal _total;

        // Properties
        public int PresupuestoID
        {
            get { return _presupuestoID; }
            set { _presupuestoID = value; }
        }

        public string PresupuestoCode
        {
            get { return _presupuestoCode; }
            set { _presupuestoCode = value; }
        }

        /// <summary>
        /// The client appears both as a Guid and as NombreCliente text. Nothing here checks that
        /// the two refer to the same client.
        /// </summary>
        public Guid ClienteID
        {
            get { return _clienteID; }
            set { _clienteID = value; }
        }

        public DateTime Fecha
        {
            get { return _fecha; }
            set { _fecha = value; }
        }

        public string NombreCliente
        {
            get { return _nombreCliente; }
            set { _nombreCliente = value; }
        }

        public decimal Total
        {
            get { return _total; }
            set { _total = value; }
        }
    }

    /// <summary>
    /// Attendance count for a client, paired with a time that may be null. A null FechaHora still
    /// allows any AssistanceCount value.
    /// </summary>
    public class AssistanceClienteHistory
    {
        // Fields
        public int _assistanceCount;
        public Guid _clienteID;
        public DateTime? _fechaHora;

        // Properties
        public Guid ClienteID
        {
            get { return _clienteID; }
            set { _clienteID = value; }
        }

        public DateTime? FechaHora
        {
            get { return _fechaHora; }
            set { _fechaHora = value; }
        }

        public int AssistanceCount
        {
            get { return _assistanceCount; }
            set { _assistanceCount = value; }
        }
    }

    /// <summary>
    /// Stored row tying one service to an agenda entry, with an optional employee and an optional
    /// cabin. For [Serializable] types the runtime serializers record private fields by name, so
    /// renaming a field here breaks reading data serialized earlier.
    /// </summary>
    [Serializable]
    public class AgendaServiciosRow
    {
        //定義領域...
        private int _agendaServicioID;
        private int _agendaID;
        private long _servicioID;
        private Guid? _empleadoID;
        private Guid? _cabinaID;
        private DateTime _horaInicio;
        private DateTime _horaFin;

        public int AgendaServicioID
        {
            get { return _agendaServicioID; }
            set { _agendaServicioID = value; }
        }

        public int AgendaID
        {
            get { return _agendaID; }
            set { _agendaID = value; }
        }

        /// <summary>
        /// ServicioID is a long, the same type as BonoLineaRow.ServicioID1 and
        /// TicketLineaRow.ServicioID, so service identifiers pass between these rows without
        /// conversion.
        /// </summary>
        public long ServicioID
        {
            get { return _servicioID; }
            set { _servicioID = value; }
        }

        /// <summary>
        /// Both EmpleadoID and CabinaID are nullable Guid, so a service can be stored with no
        /// employee or no cabin assigned.
        /// </summary>
        public Guid? EmpleadoID
        {
            get { return _empleadoID; }
            set { _empleadoID = value; }
        }

        /// <summary>
        /// Matches CabinaRow.CabinaID, except that it can be null; comparing the two needs .Value
        /// or a lifted comparison.
        /// </summary>
        public Guid? CabinaID
        {
            get { return _cabinaID; }
            set { _cabinaID = value; }
        }

        /// <summary>
        /// Nothing enforces that HoraFin follows HoraInicio. HoraFin - HoraInicio gives a TimeSpan:
        /// 10:00 to 11:30 yields 01:30, while a reversed pair yields a negative span.
        /// </summary>
        public DateTime HoraInicio
        {
            get { return _horaInicio; }
            set { _horaInicio = value; }
        }

        public DateTime HoraFin
        {
            get { return _horaFin; }
            set { _horaFin = value; }
        }
    }

    /// <summary>
    /// Key holding only the row's identifier. It does not override Equals or GetHashCode, so two
    /// keys with the same AgendaServicioID are unequal and act as separate dictionary keys; compare
    /// the ID property instead.
    /// </summary>
    [Serializable]
    public class AgendaServiciosRowKey
    {
        //定義領域...
        private int _agendaServicioID;

        public int AgendaServicioID
        {
            get
            {
                return _agendaServicioID;
            }
            set
            {
                _agendaServicioID = value;
            }
        }
    }

    /// <summary>
    /// Stored settings for one mail server: a display name, a host, a port and a security flag.
    /// </summary>
    [Serializable]
    public class ServidoresSMTPRow
    {
        //定義領域...
        private int _servidorID;
        private string _nombreServidor;
        private string _servidor;
        private int _puerto;
        private Boolean _seguridad;

        public int ServidorID
        {
            get { return _servidorID; }
            set { _servidorID = value; }
        }

        public string NombreServidor
        {
            get { return _nombreServidor; }
            set { _nombreServidor = value; }
        }

        public string Servidor
        {
            get { return _servidor; }
            set { _servidor = value; }
        }

        /// <summary>
        /// Puerto is a plain int with no range check. The 0–65535 limit of TCP ports is not
        /// enforced here.
        /// </summary>
        public int Puerto
        {
            get { return _puerto; }
            set { _puerto = value; }
        }

        /// <summary>
        /// Security is a single on/off flag; the row stores no protocol or credentials.
        /// </summary>
        public Boolean Seguridad
        {
            get { return _seguridad; }
            set { _seguridad = value; }
        }
    }

    /// <summary>
    /// Key for ServidoresSMTPRow. It follows the same reference-equality rule as
    /// AgendaServiciosRowKey.
    /// </summary>
    [Serializable]
    public class ServidoresSMTPRowKey
    {
        //定義領域...
        private int _servidorID;

        public int ServidorID
        {
            get
            {
                return _servidorID;
            }
            set
            {
                _servidorID = value;
            }
        }
    }

    /// <summary>
    /// Stored synchronisation row holding an identifier, a byte array and a date.
    /// </summary>
    [Serializable]
    public class SincronizacionRow
    {
        //定義領域...
        private int _sincronizacionID;
        private byte[] _marca;
        private DateTime _fecha;

        public int SincronizacionID
        {
            get { return _sincronizacionID; }
            set { _sincronizacionID = value; }
        }

        /// <summary>
        /// The getter returns the same array the row holds, so a caller that modifies the bytes
        /// changes the row itself. Clone the array if an independent copy is needed.
        /// </summary>
        public byte[] Marca
        {
            get { return _marca; }
            set { _marca = value; }
        }

        public DateTime Fecha
        {
            get { return _fecha; }
            set { _fecha = value; }
        }
    }

    /// <summary>
    /// Key for SincronizacionRow, with no value equality of its own.
    /// </summary>
    [Serializable]
    public class SincronizacionRowKey
    {
        //定義領域...
        private int _sincronizacionID;

        public int SincronizacionID
        {
            get
            {
                return _sincronizacionID;
            }
            set
            {
                _sincronizacionID = value;
            }
        }
    }

    /// <summary>
    /// Stored row for a bono, combining price, classification, photo, point settings and state
    /// flags.
    /// </summary>
    [Serializable]
    public class BonoRow
    {
        //定義領域...
        private long _bonoID;
        private string _nombre;
        private decimal _pvp;
        private int _impuestoID;
        private int _departamentoID;
        private int? _categoriaID;
        private int? _claseID;
        private byte[] _foto;
        private int _bonoPeriodoID;
        private string _descripcion;
        private double? _puntos;
        private bool _activarPuntos;
        private bool _activo;
        private bool _eliminado;
        private int? _ordenVenta;
        private bool _generico;
        private int? _numSesiones;

        /// <summary>
        /// The identifier is a long, matching BonoRowKey, BonoLineaRow.BonoID and
        /// TicketLineaRow.BonoID.
        /// </summary>
        public long BonoID
        {
            get { return _bonoID; }
            set { _bonoID = value; }
        }

        public string Nombre
        {
            get { return _nombre; }
            set { _nombre = value; }
        }

        public decimal Pvp
        {
            get { return _pvp; }
            set { _pvp = value; }
        }

        /// <summary>
        /// Only the tax identifier is stored, not the rate itself, so computing tax requires a
        /// lookup outside this row.
        /// </summary>
        public int ImpuestoID
        {
            get { return _impuestoID; }
            set { _impuestoID = value; }
        }

        public int DepartamentoID
        {
            get { return _departamentoID; }
            set { _departamentoID = value; }
        }

        /// <summary>
        /// CategoriaID and ClaseID are optional, while DepartamentoID is always present.
        /// </summary>
        public int? CategoriaID
        {
            get { return _categoriaID; }
            set { _categoriaID = value; }
        }

        public int? ClaseID
        {
            get { return _claseID; }
            set { _claseID = value; }
        }

        /// <summary>
        /// Foto shares its array with callers in the same way as SincronizacionRow.Marca.
        /// </summary>
        public byte[] Foto
        {
            get { return _foto; }
            set { _foto = value; }
        }

        /// <summary>
        /// Refers to BonoPeriodoRow through an int of the same type.
        /// </summary>
        public int BonoPeriodoID
        {
            get { return _bonoPeriodoID; }
            set { _bonoPeriodoID = value; }
        }

        public string Descripcion
        {
            get { return _descripcion; }
            set { _descripcion = value; }
        }

        /// <summary>
        /// Puntos is a nullable double kept separate from ActivarPuntos. No code here ties the flag
        /// to whether Puntos has a value.
        /// </summary>
        public double? Puntos
        {
            get { return _puntos; }
            set { _puntos = value; }
        }

        public bool ActivarPuntos
        {
            get { return _activarPuntos; }
            set { _activarPuntos = value; }
        }

        /// <summary>
        /// Activo and Eliminado are independent booleans, so all four combinations can be stored.
        /// </summary>
        public bool Activo
        {
            get { return _activo; }
            set { _activo = value; }
        }

        public bool Eliminado
        {
            get { return _eliminado; }
            set { _eliminado = value; }
        }

        public int? OrdenVenta
        {
            get { return _ordenVenta; }
            set { _ordenVenta = value; }
        }

        public bool Generico
        {
            get { return _generico; }
            set { _generico = value; }
        }

        /// <summary>
        /// NumSesiones may be null; any arithmetic on it needs a null check or ??.
        /// </summary>
        public int? NumSesiones
        {
            get { return _numSesiones; }
            set { _numSesiones = value; }
        }
    }

    /// <summary>
    /// Key for BonoRow; it uses long to match BonoID and carries no value equality.
    /// </summary>
    [Serializable]
    public class BonoRowKey
    {
        //定義領域...
        private long _bonoID;

        public long BonoID
        {
            get
            {
                return _bonoID;
            }
            set
            {
                _bonoID = value;
            }
        }
    }

    /// <summary>
    /// Holds only an identifier and an active flag; the periods belong to TarifaPeriodoRow rows
    /// that point back through TarifaID.
    /// </summary>
    [Serializable]
    public class TarifaRow
    {
        //定義領域...
        private int _tarifaID;
        private Boolean _activa;

        public int TarifaID
        {
            get { return _tarifaID; }
            set { _tarifaID = value; }
        }

        public Boolean Activa
        {
            get { return _activa; }
            set { _activa = value; }
        }
    }

    /// <summary>
    /// Key for TarifaRow, compared by reference.
    /// </summary>
    [Serializable]
    public class TarifaRowKey
    {
        //定義領域...
        private int _tarifaID;

        public int TarifaID
        {
            get
            {
                return _tarifaID;
            }
            set
            {
                _tarifaID = value;
            }
        }
    }

    /// <summary>
    /// One time period of a tarifa. Several rows can share the same TarifaID.
    /// </summary>
    [Serializable]
    public class TarifaPeriodoRow
    {
        //定義領域...
        private int _tarifaPeriodoID;
        private int _tarifaID;
        private int _dia;
        private string _horaInicial;
        private string _horaFinal;

        public int TarifaPeriodoID
        {
            get { return _tarifaPeriodoID; }
            set { _tarifaPeriodoID = value; }
        }

        public int TarifaID
        {
            get { return _tarifaID; }
            set { _tarifaID = value; }
        }

        /// <summary>
        /// Dia is an unrestricted int; no range of valid days is checked.
        /// </summary>
        public int Dia
        {
            get { return _dia; }
            set { _dia = value; }
        }

        /// <summary>
        /// HoraInicial and HoraFinal are strings that are never parsed here. String comparison
        /// orders them by character, so "9:00" sorts after "10:00" because '9' &gt; '1'; parse them
        /// before ordering or checking overlaps.
        /// </summary>
        public string HoraInicial
        {
            get { return _horaInicial; }
            set { _horaInicial = value; }
        }

        public string HoraFinal
        {
            get { return _horaFinal; }
            set { _horaFinal = value; }
        }
    }

    /// <summary>
    /// Key for TarifaPeriodoRow, with no value equality.
    /// </summary>
    [Serializable]
    public class TarifaPeriodoRowKey
    {
        //定義領域...
        private int _tarifaPeriodoID;

        public int TarifaPeriodoID
        {
            get
            {
                return _tarifaPeriodoID;
            }
            set
            {
                _tarifaPeriodoID = value;
            }
        }
    }

    /// <summary>
    /// Stored header of a sale, with its totals, state flags and links to the till, client,
    /// employees, an original ticket and an invoice.
    /// </summary>
    [Serializable]
    public class TicketRow
    {
        //定義領域...
        private int _ticketID;
        private int _cajaID;
        private Guid _clienteID;
        private Guid _empleadoID;
        private DateTime _fechaHora;
        private decimal _importeImpuesto;
        private decimal _total;
        private Boolean _cerrado;
        private Boolean _cancelado;
        private string _ticketCode;
        private DateTime _fechaHoraCreacion;
        private Guid? _empleadoCierreID;
        private int? _ticketOriginalID;
        private double _descuentoGeneral;
        private decimal _invitacion;
        private decimal _pagoPorPuntos;
        private int? _facturaID;
        //EndOf定義領域...

        public int TicketID
        {
            get { return _ticketID; }
            set { _ticketID = value; }
        }

        /// <summary>
        /// CajaID is an int matching CajaRow.CajaID.
        /// </summary>
        public int CajaID
        {
            get { return _cajaID; }
            set { _cajaID = value; }
        }

        public Guid ClienteID
        {
            get { return _clienteID; }
            set { _clienteID = value; }
        }

        public Guid EmpleadoID
        {
            get { return _empleadoID; }
            set { _empleadoID = value; }
        }

        public DateTime FechaHora
        {
            get { return _fechaHora; }
            set { _fechaHora = value; }
        }

        /// <summary>
        /// ImporteImpuesto and Total are stored independently; nothing here sums ticket lines into
        /// them.
        /// </summary>
        public decimal ImporteImpuesto
        {
            get { return _importeImpuesto; }
            set { _importeImpuesto = value; }
        }

        public decimal Total
        {
            get { return _total; }
            set { _total = value; }
        }

        /// <summary>
        /// Cerrado and Cancelado are separate flags that can both be true.
        /// </summary>
        public Boolean Cerrado
        {
            get { return _cerrado; }
            set { _cerrado = value; }
        }

        public Boolean Cancelado
        {
            get { return _cancelado; }
            set { _cancelado = value; }
        }

        /// <summary>
        /// TicketCode is text held apart from the numeric TicketID.
        /// </summary>
        public string TicketCode
        {
            get { return _ticketCode; }
            set { _ticketCode = value; }
        }

        /// <summary>
        /// FechaHoraCreacion is stored separately from FechaHora, so the two times can differ.
        /// </summary>
        public DateTime FechaHoraCreacion
        {
            get { return _fechaHoraCreacion; }
            set { _fechaHoraCreacion = value; }
        }

        /// <summary>
        /// The closing employee is optional, while EmpleadoID is always a Guid value.
        /// </summary>
        public Guid? EmpleadoCierreID
        {
            get { return _empleadoCierreID; }
            set { _empleadoCierreID = value; }
        }

        /// <summary>
        /// Nullable link to another TicketRow through the same int key type, letting one ticket
        /// point to another.
        /// </summary>
        public int? TicketOriginalID
        {
            get { return _ticketOriginalID; }
            set { _ticketOriginalID = value; }
        }

        /// <summary>
        /// DescuentoGeneral is a double, while Invitacion and PagoPorPuntos are decimal; combining
        /// them needs casts.
        /// </summary>
        public double DescuentoGeneral
        {
            get { return _descuentoGeneral; }
            set { _descuentoGeneral = value; }
        }

        public decimal Invitacion
        {
            get { return _invitacion; }
            set { _invitacion = value; }
        }

        public decimal PagoPorPuntos
        {
            get { return _pagoPorPuntos; }
            set { _pagoPorPuntos = value; }
        }

        /// <summary>
        /// FacturaID stays null until a value is assigned and matches the int
        /// FacturaSearchResult.FacturaID.
        /// </summary>
        public int? FacturaID
        {
            get { return _facturaID; }
            set { _facturaID = value; }
        }
    }

    /// <summary>
    /// Key for TicketRow, compared by reference.
    /// </summary>
    [Serializable]
    public class TicketRowKey
    {
        //定義領域...
        private int _ticketID;

        public int TicketID
        {
            get
            {
                return _ticketID;
            }
            set
            {
                _ticketID = value;
            }
        }
    }

    /// <summary>
    /// Bono line that names up to two services with their quantities. The first pair is required;
    /// the second is optional.
    /// </summary>
    [Serializable]
    public class BonoLineaRow
    {
        //定義領域...
        private int _bonoLineaID;
        private long _bonoID;
        private long _servicioID1;
        private int _cantidad1;
        private long? _servicioID2;
        private int? _cantidad2;

        public int BonoLineaID
        {
            get { return _bonoLineaID; }
            set { _bonoLineaID = value; }
        }

        public long BonoID
        {
            get { return _bonoID; }
            set { _bonoID = value; }
        }

        public long ServicioID1
        {
            get { return _servicioID1; }
            set { _servicioID1 = value; }
        }

        public int Cantidad1
        {
            get { return _cantidad1; }
            set { _cantidad1 = value; }
        }

        /// <summary>
        /// ServicioID2 and Cantidad2 are nullable independently, so a row can hold one without the
        /// other. Readers must check both.
        /// </summary>
        public long? ServicioID2
        {
            get { return _servicioID2; }
            set { _servicioID2 = value; }
        }

        public int? Cantidad2
        {
            get { return _cantidad2; }
            set { _cantidad2 = value; }
        }
    }

    /// <summary>
    /// Key for BonoLineaRow, with no value equality.
    /// </summary>
    [Serializable]
    public class BonoLineaRowKey
    {
        //定義領域...
        private int _bonoLineaID;

        public int BonoLineaID
        {
            get
            {
                return _bonoLineaID;
            }
            set
            {
                _bonoLineaID = value;
            }
        }
    }

    /// <summary>
    /// Period row for bonos, identified by the int that BonoRow.BonoPeriodoID refers to.
    /// </summary>
    [Serializable]
    public class BonoPeriodoRow
    {
        //定義領域...
        private int _bonoPeriodoID;
        private string _nombre;

        public int BonoPeriodoID
        {
            get { return _bonoPeriodoID; }
            set { _bonoPeriodoID = value; }
        }

        public string Nombre
        {
            get { return _nombre; }
            set { _nombre = value; }
        }
    }

    /// <summary>
    /// Key for BonoPeriodoRow, compared by reference.
    /// </summary>
    [Serializable]
    public class BonoPeriodoRowKey
    {
        //定義領域...
        private int _bonoPeriodoID;

        public int BonoPeriodoID
        {
            get
            {
                return _bonoPeriodoID;
            }
            set
            {
                _bonoPeriodoID = value;
            }
        }
    }

    /// <summary>
    /// Cabin row keyed by a Guid. AgendaServiciosRow.CabinaID refers to this key as a nullable
    /// Guid.
    /// </summary>
    [Serializable]
    public class CabinaRow
    {
        //定義領域...
        private Guid _cabinaID;
        private string _nombre;
        private string _marcaComercial;
        private Boolean _activa;

        public Guid CabinaID
        {
            get { return _cabinaID; }
            set { _cabinaID = value; }
        }

        public string Nombre
        {
            get { return _nombre; }
            set { _nombre = value; }
        }

        public string MarcaComercial
        {
            get { return _marcaComercial; }
            set { _marcaComercial = value; }
        }

        public Boolean Activa
        {
            get { return _activa; }
            set { _activa = value; }
        }
    }

    /// <summary>
    /// Key for CabinaRow; it holds a Guid and has no value equality.
    /// </summary>
    [Serializable]
    public class CabinaRowKey
    {
        //定義領域...
        private Guid _cabinaID;

        public Guid CabinaID
        {
            get
            {
                return _cabinaID;
            }
            set
            {
                _cabinaID = value;
            }
        }
    }

    /// <summary>
    /// One sale line, linked to its ticket by TicketID and carrying its own prices, tax, discount
    /// and commission data.
    /// </summary>
    [Serializable]
    public class TicketLineaRow
    {
        //定義領域...
        private int _ticketLineaID;
        private int _ticketID;
        private Guid _empleadoID;
        private decimal _coste;
        private int _cantidad;
        /// <summary>
        /// Bonificacion is an int and Descuento is a double, so they cannot be combined without a
        /// cast.
        /// </summary>
        private int _bonificacion;
        private double _descuento;
        private decimal _totalLinea;
        private decimal _totalImpuesto;
        private double _porcImpuesto;
        private decimal _pvp;
        /// <summary>
        /// ProductoID, ServicioID and BonoID are all nullable, and nothing here requires exactly
        /// one of them to be set.
        /// </summary>
        private long? _productoID;
        private long? _servicioID;
        private long? _bonoID;
        /// <summary>
        /// The link to an original line is an optional self-reference of the same int type as
        /// TicketLineaID.
        /// </summary>
        private int? _clienteServicioBonoID;
        private int? _ticketLineaOriginalID;
        private Guid? _empleadoSecundarioID;
        private double _porcComisionEmpPrincipal;
        private decimal _totalLineaOriginal;

        public int TicketLineaID
        {
            get { return _ticketLineaID; }
            set { _ticketLineaID = value; }
        }

        public int TicketID
        {
            get { return _ticketID; }
            set { _ticketID = value; }
        }

        public Guid EmpleadoID
        {
            get { return _empleadoID; }
            set { _empleadoID = value; }
        }

        public decimal Coste
        {
            get { return _coste; }
            set { _coste = value; }
        }

        public int Cantidad
        {
            get { return _cantidad; }
            set { _cantidad = value; }
        }

        public int Bonificacion
        {
            get { return _bonificacion; }
            set { _bonificacion = value; }
        }

        public double Descuento
        {
            get { return _descuento; }
            set { _descuento = value; }
        }

        public decimal TotalLinea
        {
            get { return _totalLinea; }
            set { _totalLinea = value; }
        }

        /// <summary>
        /// TotalLineaOriginal is stored beside TotalLinea, and no code here relates the two.
        /// </summary>
        public decimal TotalLineaOriginal
        {
            get { return _totalLineaOriginal; }
            set { _totalLineaOriginal = value; }
        }

        public decimal TotalImpuesto
        {
            get { return _totalImpuesto; }
            set { _totalImpuesto = value; }
        }

        public double PorcImpuesto
        {
            get { return _porcImpuesto; }
            set { _porcImpuesto = value; }
        }

        public decimal Pvp
        {
            get { return _pvp; }
            set { _pvp = value; }
        }

        public long? ProductoID
        {
            get { return _productoID; }
            set { _productoID = value; }
        }

        public long? ServicioID
        {
            get { return _servicioID; }
            set { _servicioID = value; }
        }

        public long? BonoID
        {
            get { return _bonoID; }
            set { _bonoID = value; }
        }

        public int? ClienteServicioBonoID
        {
            get { return _clienteServicioBonoID; }
            set { _clienteServicioBonoID = value; }
        }

        public int? TicketLineaOriginalID
        {
            get { return _ticketLineaOriginalID; }
            set { _ticketLineaOriginalID = value; }
        }

        /// <summary>
        /// The secondary employee is optional. Only the primary employee has a commission
        /// percentage field, stored as a double.
        /// </summary>
        public Guid? EmpleadoSecundarioID
        {
            get { return _empleadoSecundarioID; }
            set { _empleadoSecundarioID = value; }
        }

        public double PorcComisionEmpPrincipal
        {
            get { return _porcComisionEmpPrincipal; }
            set { _porcComisionEmpPrincipal = value; }
        }
    }

    /// <summary>
    /// Key for TicketLineaRow, with no value equality.
    /// </summary>
    [Serializable]
    public class TicketLineaRowKey
    {
        //定義領域...
        private int _ticketLineaID;

        public int TicketLineaID
        {
            get
            {
                return _ticketLineaID;
            }
            set
            {
                _ticketLineaID = value;
            }
        }
    }

    /// <summary>
    /// Comment attached to a ticket line through TicketLineaID rather than to a ticket, so reaching
    /// a ticket's comments means going through its lines.
    /// </summary>
    [Serializable]
    public class TicketComentarioRow
    {
        //定義領域...
        private int _ticketComentarioID;
        private int _ticketLineaID;
        private DateTime _fecha;
        private Guid _empleadoID;
        private string _comentario;
        private Boolean _eliminado;

        public int TicketComentarioID
        {
            get { return _ticketComentarioID; }
            set { _ticketComentarioID = value; }
        }

        public int TicketLineaID
        {
            get { return _ticketLineaID; }
            set { _ticketLineaID = value; }
        }

        public DateTime Fecha
        {
            get { return _fecha; }
            set { _fecha = value; }
        }

        public Guid EmpleadoID
        {
            get { return _empleadoID; }
            set { _empleadoID = value; }
        }

        public string Comentario
        {
            get { return _comentario; }
            set { _comentario = value; }
        }

        /// <summary>
        /// Eliminado is a bool here, so a comment is marked deleted in place rather than removed.
        /// </summary>
        public Boolean Eliminado
        {
            get { return _eliminado; }
            set { _eliminado = value; }
        }
    }

    /// <summary>
    /// Key for TicketComentarioRow, compared by reference.
    /// </summary>
    [Serializable]
    public class TicketComentarioRowKey
    {
        //定義領域...
        private int _ticketComentarioID;

        public int TicketComentarioID
        {
            get
            {
                return _ticketComentarioID;
            }
            set
            {
                _ticketComentarioID = value;
            }
        }
    }

    /// <summary>
    /// Stored till row; TicketRow.CajaID refers to it.
    /// </summary>
    [Serializable]
    public class CajaRow
    {
        //定義領域...
        private int _cajaID;
        private string _nombre;
        private string _ssID;
        private byte[] _foto;
        private int _eliminado;

        public int CajaID
        {
            get { return _cajaID; }
            set { _cajaID = value; }
        }

        public string Nombre
        {
            get { return _nombre; }
            set { _nombre = value; }
        }

        public string SsID
        {
            get { return _ssID; }
            set { _ssID = value; }
        }

        /// <summary>
        /// Foto shares its array with callers in the same way as BonoRow.Foto.
        /// </summary>
        public byte[] Foto
        {
            get { return _foto; }
            set { _foto = value; }
        }

        /// <summary>
        /// Eliminado is an int here, whereas BonoRow and TicketComentarioRow use bool. A test such
        /// as if (row.Eliminado) does not compile for this row; it must be compared with a number.
        /// </summary>
        public int Eliminado
        {
            get { return _eliminado; }
            set { _eliminado = value; }
        }
    }

    /// <summary>
    /// Key for CajaRow, compared by reference.
    /// </summary>
    [Serializable]
    public class CajaRowKey
    {
        //定義領域...
        private int _cajaID;

        public int CajaID
        {
            get
            {
                return _cajaID;
            }
            set
            {
                _cajaID = value;
            }
        }
    }

    /// <summary>
    /// One payment toward a ticket. Several rows can share a TicketID, and PagoTipoID identifies
    /// the kind of payment by int.
    /// </summary>
    [Serializable]
    public class TicketPagoRow
    {
        //定義領域...
        private int _ticketPagoID;
        private int _ticketID;
        private int _pagoTipoID;
        private decimal _importe;
        private decimal? _cambio;
        private string _dato1;
        private string _dato2;
        private decimal? _factorConversion;

        public int TicketPagoID
        {
            get { return _ticketPagoID; }
            set { _ticketPagoID = value; }
        }

        public int TicketID
        {
            get { return _ticketID; }
            set { _ticketID = value; }
        }

        public int PagoTipoID
        {
            get { return _pagoTipoID; }
            set { _pagoTipoID = value; }
        }

        public decimal Importe
        {
            get { return _importe; }
            set { _importe = value; }
        }

        /// <summary>
        /// Cambio is nullable, so sums that include it need ?? 0M to avoid producing null.
        /// </summary>
        public decimal? Cambio
        {
            get { return _cambio; }
            set { _cambio = value; }
        }

        /// <summary>
        /// Dato1 and Dato2 are free text with no format checked here.
        /// </summary>
        public string Dato1
        {
            get { return _dato1; }
            set { _dato1 = value; }
        }

        public string Dato2
        {
            get { return _dato2; }
            set { _dato2 = value; }
        }

        /// <summary>
        /// FactorConversion is nullable; Importe * FactorConversion is null when it is unset, for
        /// example 50M times null gives null, not 50M.
        /// </summary>
        public decimal? FactorConversion
        {
            get { return _factorConversion; }
            set { _factorConversion = value; }
        }
    }

    /// <summary>
    /// Key for TicketPagoRow; like every key class here, it has no value equality.
    /// </summary>
    [Serializable]
    public class TicketPagoRowKey
    {
        //定義領域...
        private int _ticketPagoID;

        public int TicketPagoID
        {
            get
            {
                return _ticketPagoID;
            }
            set
            {
                _ticketPagoID = value;
            }
        }
    }
}
