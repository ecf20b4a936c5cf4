/*
 * Holds one row of the PerfilSeguridad table, an int ID and a name, and a key class that carries
 * only the ID.
 */
using System;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.Data.Entities
{
	/// <summary>
	///  Row entity class for table 'PerfilSeguridad'.
	/// </summary>
	[Serializable]
	public class PerfilSeguridadRow
	{
		/// <summary>
		/// Holds 0 until assigned on a row built with the parameterless constructor.
		/// </summary>
		private int _perfilSeguridadID;
		/// <summary>
		///  Entity property from database table column 'PerfilSeguridadID'.
		/// </summary>
		public int PerfilSeguridadID
		{
			get { return _perfilSeguridadID; }
			set { _perfilSeguridadID = value; }
		}

		/// <summary>
		/// Null until set, and no length or content checks are made.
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
		///  Entity constructor for row 'PerfilSeguridad'..
		/// </summary>
		public PerfilSeguridadRow()
		{
		}
	}

	/// <summary>
	///  Row entity key class for table 'PerfilSeguridad'.
	/// </summary>
	[Serializable]
	public class PerfilSeguridadRowKey
	{
		/// <summary>
		/// Addresses a profile only when it equals that row's PerfilSeguridadID.
		/// </summary>
		private int _perfilSeguridadID;
		/// <summary>
		///  Entity property from database table column 'PerfilSeguridadID'.
		/// </summary>
		public int PerfilSeguridadID
		{
			get { return _perfilSeguridadID; }
			set { _perfilSeguridadID = value; }
		}
	}

}
