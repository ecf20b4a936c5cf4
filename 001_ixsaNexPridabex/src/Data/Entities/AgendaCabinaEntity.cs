/*
 * Holds one row of the AgendaCabina table, and a key class with only its int ID. A row keeps
 * Fecha, HoraInicio and HoraFin as three separate DateTime values, with an optional cabin Guid, an
 * optional client Guid and notes. The class never combines the three DateTime values, so reading a
 * full start moment means taking the date from Fecha and the time from HoraInicio in calling code.
 */
using System;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.Data.Entities
{
	/// <summary>
	///  Row entity class for table 'AgendaCabina'.
	/// </summary>
	[Serializable]
	public class AgendaCabinaRow
	{
		private int _agendaCabinaID;
		/// <summary>
		///  Entity property from database table column 'AgendaCabinaID'.
		/// </summary>
		public int AgendaCabinaID
		{
			get { return _agendaCabinaID; }
			set { _agendaCabinaID = value; }
		}

		/// <summary>
		/// Full DateTime, so it also carries a time part, which this class neither strips nor
		/// checks.
		/// </summary>
		private DateTime _fecha;
		/// <summary>
		///  Entity property from database table column 'Fecha'.
		/// </summary>
		public DateTime Fecha
		{
			get { return _fecha; }
			set { _fecha = value; }
		}

		/// <summary>
		/// HoraInicio and HoraFin each hold a full DateTime as well, and no check keeps HoraFin
		/// after HoraInicio.
		/// </summary>
		private DateTime _horaInicio;
		/// <summary>
		///  Entity property from database table column 'HoraInicio'.
		/// </summary>
		public DateTime HoraInicio
		{
			get { return _horaInicio; }
			set { _horaInicio = value; }
		}

		private DateTime _horaFin;
		/// <summary>
		///  Entity property from database table column 'HoraFin'.
		/// </summary>
		public DateTime HoraFin
		{
			get { return _horaFin; }
			set { _horaFin = value; }
		}

		/// <summary>
		/// Nullable, so a booking can exist without a cabin.
		/// </summary>
		private Guid? _cabinaID;
		/// <summary>
		///  Entity property from database table column 'CabinaID'.
		/// </summary>
		public Guid? CabinaID
		{
			get { return _cabinaID; }
			set { _cabinaID = value; }
		}

		/// <summary>
		/// Nullable Guid, the same type as AgendaRow.ClienteID.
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
		///  Entity constructor for row 'AgendaCabina'..
		/// </summary>
		public AgendaCabinaRow()
		{
		}
	}

	/// <summary>
	///  Row entity key class for table 'AgendaCabina'.
	/// </summary>
	[Serializable]
	public class AgendaCabinaRowKey
	{
		/// <summary>
		/// Must equal the row's AgendaCabinaID to address it.
		/// </summary>
		private int _agendaCabinaID;
		/// <summary>
		///  Entity property from database table column 'AgendaCabinaID'.
		/// </summary>
		public int AgendaCabinaID
		{
			get { return _agendaCabinaID; }
			set { _agendaCabinaID = value; }
		}
	}

}
