/*
 * Holds one row of the RecursoTipo table, an int ID with a name, and a key class that carries only
 * the ID.
 */
using System;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.Data.Entities
{
	/// <summary>
	///  Row entity class for table 'RecursoTipo'.
	/// </summary>
	[Serializable]
	public class RecursoTipoRow
	{
		/// <summary>
		/// Holds 0 on a new row until assigned.
		/// </summary>
		private int _recursoTipoID;
		/// <summary>
		///  Entity property from database table column 'RecursoTipoID'.
		/// </summary>
		public int RecursoTipoID
		{
			get { return _recursoTipoID; }
			set { _recursoTipoID = value; }
		}

		/// <summary>
		/// Null until set, and any string is accepted.
		/// </summary>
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
		///  Entity constructor for row 'RecursoTipo'..
		/// </summary>
		public RecursoTipoRow()
		{
		}
	}

	/// <summary>
	///  Row entity key class for table 'RecursoTipo'.
	/// </summary>
	[Serializable]
	public class RecursoTipoRowKey
	{
		/// <summary>
		/// Must equal the row's RecursoTipoID to address it, and nothing in either class keeps the
		/// two in sync.
		/// </summary>
		private int _recursoTipoID;
		/// <summary>
		///  Entity property from database table column 'RecursoTipoID'.
		/// </summary>
		public int RecursoTipoID
		{
			get { return _recursoTipoID; }
			set { _recursoTipoID = value; }
		}
	}

}
