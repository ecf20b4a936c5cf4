/*
 * Holds one row of the Proveedor table, keyed by a Guid, and a key class holding only that Guid.
 * Nearly every member is a string, and all of them stay null until assigned and accept any text.
 * Eliminado is a plain flag, and ModoEnvioPedido is an int that the class neither checks nor
 * interprets.
 */
using System;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.Data.Entities
{
	/// <summary>
	///  Row entity class for table 'Proveedor'.
	/// </summary>
	[Serializable]
	public class ProveedorRow
	{
		/// <summary>
		/// Declared Guid, the same type as ProductoRow.ProveedorDefectoID,
		/// ProveedorMarcaRow.ProveedorID and ProveedorProductoRow.ProveedorID, so values move
		/// between them directly. Those referencing members are nullable in some classes, so
		/// copying back from them needs .Value or a null check.
		/// </summary>
		private Guid _proveedorID;
		/// <summary>
		///  Entity property from database table column 'ProveedorID'.
		/// </summary>
		public Guid ProveedorID
		{
			get { return _proveedorID; }
			set { _proveedorID = value; }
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

		private string _contacto;
		/// <summary>
		///  Entity property from database table column 'Contacto'.
		/// </summary>
		public string Contacto
		{
			get { return _contacto; }
			set { _contacto = value; }
		}

		/// <summary>
		/// Held as a string, so no format checks are made on assignment.
		/// </summary>
		private string _cif;
		/// <summary>
		///  Entity property from database table column 'Cif'.
		/// </summary>
		public string Cif
		{
			get { return _cif; }
			set { _cif = value; }
		}

		private string _telefonoFijo;
		/// <summary>
		///  Entity property from database table column 'TelefonoFijo'.
		/// </summary>
		public string TelefonoFijo
		{
			get { return _telefonoFijo; }
			set { _telefonoFijo = value; }
		}

		private string _telefonoMovil;
		/// <summary>
		///  Entity property from database table column 'TelefonoMovil'.
		/// </summary>
		public string TelefonoMovil
		{
			get { return _telefonoMovil; }
			set { _telefonoMovil = value; }
		}

		/// <summary>
		/// The contact members TelefonoFijo, TelefonoMovil, Fax, Web and Email are free text, and
		/// none is validated or normalised here.
		/// </summary>
		private string _fax;
		/// <summary>
		///  Entity property from database table column 'Fax'.
		/// </summary>
		public string Fax
		{
			get { return _fax; }
			set { _fax = value; }
		}

		private string _web;
		/// <summary>
		///  Entity property from database table column 'Web'.
		/// </summary>
		public string Web
		{
			get { return _web; }
			set { _web = value; }
		}

		private string _email;
		/// <summary>
		///  Entity property from database table column 'Email'.
		/// </summary>
		public string Email
		{
			get { return _email; }
			set { _email = value; }
		}

		private string _domicilio;
		/// <summary>
		///  Entity property from database table column 'Domicilio'.
		/// </summary>
		public string Domicilio
		{
			get { return _domicilio; }
			set { _domicilio = value; }
		}

		private string _municipio;
		/// <summary>
		///  Entity property from database table column 'Municipio'.
		/// </summary>
		public string Municipio
		{
			get { return _municipio; }
			set { _municipio = value; }
		}

		/// <summary>
		/// Held as a string, so leading zeros survive: "08001" keeps its zero, whereas a numeric
		/// type would store 8001.
		/// </summary>
		private string _cp;
		/// <summary>
		///  Entity property from database table column 'Cp'.
		/// </summary>
		public string Cp
		{
			get { return _cp; }
			set { _cp = value; }
		}

		private string _provincia;
		/// <summary>
		///  Entity property from database table column 'Provincia'.
		/// </summary>
		public string Provincia
		{
			get { return _provincia; }
			set { _provincia = value; }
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

		private string _bancoNombre;
		/// <summary>
		///  Entity property from database table column 'BancoNombre'.
		/// </summary>
		public string BancoNombre
		{
			get { return _bancoNombre; }
			set { _bancoNombre = value; }
		}

		/// <summary>
		/// Free text like BancoNombre, and nothing here checks its length or its digits.
		/// </summary>
		private string _bancoCCC;
		/// <summary>
		///  Entity property from database table column 'BancoCCC'.
		/// </summary>
		public string BancoCCC
		{
			get { return _bancoCCC; }
			set { _bancoCCC = value; }
		}

		/// <summary>
		/// A plain bool, so a supplier keeps its row when flagged, and code reading lists must test
		/// this flag itself.
		/// </summary>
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
		/// An int stored as given, and the class defines no allowed values.
		/// </summary>
		private int _modoEnvioPedido;
		/// <summary>
		///  Entity property from database table column 'ModoEnvioPedido'.
		/// </summary>
		public int ModoEnvioPedido
		{
			get { return _modoEnvioPedido; }
			set { _modoEnvioPedido = value; }
		}
		/// <summary>
		///  Entity constructor for row 'Proveedor'..
		/// </summary>
		public ProveedorRow()
		{
		}
	}

	/// <summary>
	///  Row entity key class for table 'Proveedor'.
	/// </summary>
	[Serializable]
	public class ProveedorRowKey
	{
		/// <summary>
		/// Must equal ProveedorRow.ProveedorID to address that supplier.
		/// </summary>
		private Guid _proveedorID;
		/// <summary>
		///  Entity property from database table column 'ProveedorID'.
		/// </summary>
		public Guid ProveedorID
		{
			get { return _proveedorID; }
			set { _proveedorID = value; }
		}
	}

}
