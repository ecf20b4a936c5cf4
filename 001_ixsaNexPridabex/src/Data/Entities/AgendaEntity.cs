/*
 * Holds one row of the Agenda table, and a key class holding only the int AgendaID. A row spans
 * FechaInicio to FechaFin and may refer to a resource, a client, a service, a ticket and a
 * CitaRecursivaID, each of which is nullable. It also carries client name and phone strings that
 * the class keeps apart from ClienteID. No member checks another, so the start and end order and
 * the agreement between ClienteID and the name fields rest with the caller.
 */
using System;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.Data.Entities
{
	/// <summary>
	///  Row entity class for table 'Agenda'.
	/// </summary>
	[Serializable]
	public class AgendaRow
	{
		private int _agendaID;
		/// <summary>
		///  Entity property from database table column 'AgendaID'.
		/// </summary>
		public int AgendaID
		{
			get { return _agendaID; }
			set { _agendaID = value; }
		}

		/// <summary>
		/// Non-nullable, so every row has a start value, and nothing checks that FechaFin is not
		/// earlier.
		/// </summary>
		private DateTime _fechaInicio;
		/// <summary>
		///  Entity property from database table column 'FechaInicio'.
		/// </summary>
		public DateTime FechaInicio
		{
			get { return _fechaInicio; }
			set { _fechaInicio = value; }
		}

		/// <summary>
		/// Stored as given, with no comparison against FechaInicio.
		/// </summary>
		private DateTime _fechaFin;
		/// <summary>
		///  Entity property from database table column 'FechaFin'.
		/// </summary>
		public DateTime FechaFin
		{
			get { return _fechaFin; }
			set { _fechaFin = value; }
		}

		/// <summary>
		/// Nullable Guid, so an entry can exist without a resource.
		/// </summary>
		private Guid? _recursoID;
		/// <summary>
		///  Entity property from database table column 'RecursoID'.
		/// </summary>
		public Guid? RecursoID
		{
			get { return _recursoID; }
			set { _recursoID = value; }
		}

		/// <summary>
		/// Nullable, and independent of NombreCliente, ApellidosCliente and Tlf, which can hold a
		/// name even when this is null.
		/// </summary>
		private Guid? _clienteID;
		/// <summary>
		///  Entity property from database table column 'ClienteID'.
		/// </summary>
		public Guid? ClienteID
		{
			get { return _clienteID; }
			set { _clienteID = value; }
		}

		/// <summary>
		/// long?, matching ServicioRow.ServicioID once unwrapped with .Value or a null check.
		/// </summary>
		private long? _servicioID;
		/// <summary>
		///  Entity property from database table column 'ServicioID'.
		/// </summary>
		public long? ServicioID
		{
			get { return _servicioID; }
			set { _servicioID = value; }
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
		/// Free strings stored separately from any client row, so editing them does not change
		/// ClienteID.
		/// </summary>
		private string _nombreCliente;
		/// <summary>
		///  Entity property from database table column 'NombreCliente'.
		/// </summary>
		public string NombreCliente
		{
			get { return _nombreCliente; }
			set { _nombreCliente = value; }
		}

		private string _apellidosCliente;
		/// <summary>
		///  Entity property from database table column 'ApellidosCliente'.
		/// </summary>
		public string ApellidosCliente
		{
			get { return _apellidosCliente; }
			set { _apellidosCliente = value; }
		}

		private string _tlf;
		/// <summary>
		///  Entity property from database table column 'Tlf'.
		/// </summary>
		public string Tlf
		{
			get { return _tlf; }
			set { _tlf = value; }
		}

		/// <summary>
		/// Nullable int, so an entry need not refer to one.
		/// </summary>
		private int? _ticketID;
		/// <summary>
		///  Entity property from database table column 'TicketID'.
		/// </summary>
		public int? TicketID
		{
			get { return _ticketID; }
			set { _ticketID = value; }
		}

		/// <summary>
		/// Nullable int that is stored as assigned, and nothing here reads or follows it.
		/// </summary>
		private int? _citaRecursivaID;
		/// <summary>
		///  Entity property from database table column 'CitaRecursivaID'.
		/// </summary>
		public int? CitaRecursivaID
		{
			get { return _citaRecursivaID; }
			set { _citaRecursivaID = value; }
		}

		/// <summary>
		/// A plain flag, independent of RecursoID and ClienteID.
		/// </summary>
		private bool _ausencia;
		/// <summary>
		///  Entity property from database table column 'Ausencia'.
		/// </summary>
		public bool Ausencia
		{
			get { return _ausencia; }
			set { _ausencia = value; }
		}
		/// <summary>
		///  Entity constructor for row 'Agenda'..
		/// </summary>
		public AgendaRow()
		{
		}
	}

	/// <summary>
	///  Row entity key class for table 'Agenda'.
	/// </summary>
	[Serializable]
	public class AgendaRowKey
	{
		/// <summary>
		/// The only key column, so entries are addressed by this ID alone.
		/// </summary>
		private int _agendaID;
		/// <summary>
		///  Entity property from database table column 'AgendaID'.
		/// </summary>
		public int AgendaID
		{
			get { return _agendaID; }
			set { _agendaID = value; }
		}
	}

}
