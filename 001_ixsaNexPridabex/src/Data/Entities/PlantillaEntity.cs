/*
 * Holds one row of the Plantilla table, and a key class holding just the ID. A row pairs a name
 * and a description with a short MedioID and the template body as a string. The class stores
 * PlantillaXML as plain text and never parses or validates it, so malformed content passes through
 * unchanged.
 */
using System;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.Data.Entities
{
	/// <summary>
	///  Row entity class for table 'Plantilla'.
	/// </summary>
	[Serializable]
	public class PlantillaRow
	{
		/// <summary>
		/// Holds 0 on a new row until assigned.
		/// </summary>
		private int _plantillaID;
		/// <summary>
		///  Entity property from database table column 'PlantillaID'.
		/// </summary>
		public int PlantillaID
		{
			get { return _plantillaID; }
			set { _plantillaID = value; }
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
		/// Declared short, so assigning an int value needs an explicit cast, and a value outside
		/// -32768 to 32767 cannot be stored.
		/// </summary>
		private short _medioID;
		/// <summary>
		///  Entity property from database table column 'MedioID'.
		/// </summary>
		public short MedioID
		{
			get { return _medioID; }
			set { _medioID = value; }
		}

		/// <summary>
		/// Kept as a raw string. Nothing here checks that it is well formed, and a null value stays
		/// null.
		/// </summary>
		private string _plantillaXML;
		/// <summary>
		///  Entity property from database table column 'PlantillaXML'.
		/// </summary>
		public string PlantillaXML
		{
			get { return _plantillaXML; }
			set { _plantillaXML = value; }
		}
		/// <summary>
		///  Entity constructor for row 'Plantilla'..
		/// </summary>
		public PlantillaRow()
		{
		}
	}

	/// <summary>
	///  Row entity key class for table 'Plantilla'.
	/// </summary>
	[Serializable]
	public class PlantillaRowKey
	{
		/// <summary>
		/// Must equal the row's PlantillaID to address it.
		/// </summary>
		private int _plantillaID;
		/// <summary>
		///  Entity property from database table column 'PlantillaID'.
		/// </summary>
		public int PlantillaID
		{
			get { return _plantillaID; }
			set { _plantillaID = value; }
		}
	}

}
