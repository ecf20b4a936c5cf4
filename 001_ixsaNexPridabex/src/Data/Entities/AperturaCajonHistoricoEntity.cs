/*
 * Holds one row of AperturaCajonHistorico, which records a FechaHora, a type ID, an optional
 * employee Guid and an optional reference ID, and a key class holding only its int ID. Members are
 * plain get and set pairs with no checks between them.
 */
using System;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.Data.Entities
{
	/// <summary>
	///  Row entity class for table 'AperturaCajonHistorico'.
	/// </summary>
	[Serializable]
	public class AperturaCajonHistoricoRow
	{
		private int _aperturaCajonHistoricoID;
		/// <summary>
		///  Entity property from database table column 'AperturaCajonHistoricoID'.
		/// </summary>
		public int AperturaCajonHistoricoID
		{
			get { return _aperturaCajonHistoricoID; }
			set { _aperturaCajonHistoricoID = value; }
		}

		/// <summary>
		/// Non-nullable, so every record holds a moment, and it reads DateTime.MinValue until
		/// assigned.
		/// </summary>
		private DateTime _fechaHora;
		/// <summary>
		///  Entity property from database table column 'FechaHora'.
		/// </summary>
		public DateTime FechaHora
		{
			get { return _fechaHora; }
			set { _fechaHora = value; }
		}

		/// <summary>
		/// Plain int that this class neither checks nor maps to values.
		/// </summary>
		private int _aperturaCajonTipoID;
		/// <summary>
		///  Entity property from database table column 'AperturaCajonTipoID'.
		/// </summary>
		public int AperturaCajonTipoID
		{
			get { return _aperturaCajonTipoID; }
			set { _aperturaCajonTipoID = value; }
		}

		/// <summary>
		/// Nullable, so a record can have no employee, unlike FacturaRow.EmpleadoID, which is
		/// non-nullable.
		/// </summary>
		private Guid? _empleadoID;
		/// <summary>
		///  Entity property from database table column 'EmpleadoID'.
		/// </summary>
		public Guid? EmpleadoID
		{
			get { return _empleadoID; }
			set { _empleadoID = value; }
		}

		/// <summary>
		/// Nullable int with no stated target, stored as assigned.
		/// </summary>
		private int? _referenciaID;
		/// <summary>
		///  Entity property from database table column 'ReferenciaID'.
		/// </summary>
		public int? ReferenciaID
		{
			get { return _referenciaID; }
			set { _referenciaID = value; }
		}
		/// <summary>
		///  Entity constructor for row 'AperturaCajonHistorico'..
		/// </summary>
		public AperturaCajonHistoricoRow()
		{
		}
	}

	/// <summary>
	///  Row entity key class for table 'AperturaCajonHistorico'.
	/// </summary>
	[Serializable]
	public class AperturaCajonHistoricoRowKey
	{
		/// <summary>
		/// Must equal the row's AperturaCajonHistoricoID to address it.
		/// </summary>
		private int _aperturaCajonHistoricoID;
		/// <summary>
		///  Entity property from database table column 'AperturaCajonHistoricoID'.
		/// </summary>
		public int AperturaCajonHistoricoID
		{
			get { return _aperturaCajonHistoricoID; }
			set { _aperturaCajonHistoricoID = value; }
		}
	}

}
