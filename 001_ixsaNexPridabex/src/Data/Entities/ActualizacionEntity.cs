/*
 * Holds one row of the Actualizacion table, and a key class with only its int ID. A row pairs a
 * client version string, file bytes and an optional date with a server version string and an
 * optional date. Versions are plain strings, so comparing them takes parsing, since an ordinal
 * string comparison puts "1.10" before "1.9".
 */
using System;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.Data.Entities
{
	/// <summary>
	///  Row entity class for table 'Actualizacion'.
	/// </summary>
	[Serializable]
	public class ActualizacionRow
	{
		/// <summary>
		/// Holds 0 on a new row until assigned.
		/// </summary>
		private int _actualizacionID;
		/// <summary>
		///  Entity property from database table column 'ActualizacionID'.
		/// </summary>
		public int ActualizacionID
		{
			get { return _actualizacionID; }
			set { _actualizacionID = value; }
		}

		/// <summary>
		/// Stored as free text, and no format is enforced.
		/// </summary>
		private string _versionCliente;
		/// <summary>
		///  Entity property from database table column 'VersionCliente'.
		/// </summary>
		public string VersionCliente
		{
			get { return _versionCliente; }
			set { _versionCliente = value; }
		}

		/// <summary>
		/// The getter returns the held array itself, not a copy, so callers writing into it alter
		/// the row's data.
		/// </summary>
		private byte[] _archivoCliente;
		/// <summary>
		///  Entity property from database table column 'ArchivoCliente'.
		/// </summary>
		public byte[] ArchivoCliente
		{
			get { return _archivoCliente; }
			set { _archivoCliente = value; }
		}

		/// <summary>
		/// Nullable, so a client version can be stored without a date, and reading Value on null
		/// throws.
		/// </summary>
		private DateTime? _fechaCliente;
		/// <summary>
		///  Entity property from database table column 'FechaCliente'.
		/// </summary>
		public DateTime? FechaCliente
		{
			get { return _fechaCliente; }
			set { _fechaCliente = value; }
		}

		/// <summary>
		/// Kept separately from VersionCliente, and nothing here compares the two.
		/// </summary>
		private string _versionServidor;
		/// <summary>
		///  Entity property from database table column 'VersionServidor'.
		/// </summary>
		public string VersionServidor
		{
			get { return _versionServidor; }
			set { _versionServidor = value; }
		}

		private DateTime? _fechaServidor;
		/// <summary>
		///  Entity property from database table column 'FechaServidor'.
		/// </summary>
		public DateTime? FechaServidor
		{
			get { return _fechaServidor; }
			set { _fechaServidor = value; }
		}
		/// <summary>
		///  Entity constructor for row 'Actualizacion'..
		/// </summary>
		public ActualizacionRow()
		{
		}
	}

	/// <summary>
	///  Row entity key class for table 'Actualizacion'.
	/// </summary>
	[Serializable]
	public class ActualizacionRowKey
	{
		/// <summary>
		/// Must equal the row's ActualizacionID to address it.
		/// </summary>
		private int _actualizacionID;
		/// <summary>
		///  Entity property from database table column 'ActualizacionID'.
		/// </summary>
		public int ActualizacionID
		{
			get { return _actualizacionID; }
			set { _actualizacionID = value; }
		}
	}

}
