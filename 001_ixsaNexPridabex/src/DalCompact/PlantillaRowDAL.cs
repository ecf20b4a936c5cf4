/*
 * Maps Plantilla rows, each holding a name, an optional description, a MedioID value and XML text,
 * to PlantillaRow objects. Every method builds a parameterized command on the shared
 * DatabaseObj.Current database. Read is the shared column mapping for Get and GetList, so their
 * SELECT lists must keep the same five columns in the same order. Unlike the other tables here,
 * Insert writes the key from the object itself. Update and Delete find the row by that same
 * PlantillaID and fail unless exactly one row is affected.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.Text;
using System.Data.SqlClient;
using ixsaNex.Pridabex.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ixsaNex.Pridabex.Data.Entities;
using ixsaNex.Pridabex.Biz.Data;

namespace ixsaNex.Pridabex.DalCompact
{
	/// <summary>
	/// Data Access logic for <see cref="PlantillaRow"/>
	/// </summary>
	internal class PlantillaRowDAL
	{

		#region Factory Constructors

		/// <summary>
		/// Reads a PlantillaRow from an open IDataReader
		/// </summary>
		/// <param name="obj">PlantillaRow instance</param>
		/// <param name="dr">open IDataReader positioned to read the row</param>
		public static void Read(PlantillaRow obj, IDataRecord dr)
		{
			obj.PlantillaID = dr.GetInt32(0);
			// Nombre and PlantillaXML are read without a NULL check, so a NULL in either column
			// makes GetString throw; only the description maps DBNull to null.
			obj.Nombre = dr.GetString(1);
			if (!dr.IsDBNull(2))
				obj.Descripcion = dr.GetString(2);
			else
				obj.Descripcion = null;
			// The column is read as a 16-bit integer, matching the DbType.Int16 parameter used on
			// write.
			obj.MedioID = dr.GetInt16(3);
			obj.PlantillaXML = dr.GetString(4);
		}

		#endregion

		#region Get Methods
		/// <summary>
		/// Retrieves an instance of PlantillaRow via PlantillaRowKey
		/// </summary>
		/// <param name="obj">PlantillaRow instance</param>
		/// <param name="objKey">PlantillaRowKey instance</param>
		public static void Get(PlantillaRowKey objKey, PlantillaRow obj)
		{
			string sqlQuery = "SELECT plantillaID, nombre, descripcion, medioID, plantillaXML " +
 "FROM Plantilla " +
 "WHERE plantillaID = @plantillaID";

			using(DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlQuery))
			{
				// The lookup uses objKey only; any PlantillaID already in obj is overwritten by
				// Read.
				DatabaseObj.Current.AddInParameter(dbCommand, "@plantillaid", DbType.Int32, objKey.PlantillaID);

				using(IDataReader R = DatabaseObj.Current.ExecuteReader(dbCommand))
				{
					// Only the first row counts; a missing PlantillaID raises ArgumentException
					// and leaves obj unchanged.
					if (R.Read())
					{
						Read(obj, R);
						return;
					}
					else
						throw new ArgumentException();
				}
			}
		}

		/// <summary>
		/// Retrieves all data
		/// </summary>
		/// <param name="collection">collection to load</param>
		public static void GetList(IList collection)
		{
			string sqlQuery = "SELECT plantillaID, nombre, descripcion, medioID, plantillaXML FROM Plantilla";


			using(DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlQuery))
			{
				using(IDataReader R = DatabaseObj.Current.ExecuteReader(dbCommand))
				{
					// Appends a new PlantillaRow per row to the existing contents of the
					// collection; an empty table adds nothing.
					while (R.Read())
					{
						PlantillaRow obj = new PlantillaRow();
						Read(obj, R);
						collection.Add(obj);
					}
				}
			}
		}

		#endregion

		#region Insert, Update & Delete Methods

		/// <summary>
		/// Inserts an instance of PlantillaRow to back end database
		/// </summary>
		/// <param name="obj">PlantillaRow instance</param>
		public static void Insert(PlantillaRow obj)
		{
			// The key is part of the column list, so the caller must set PlantillaID before
			// calling; it is stored as given and nothing is read back.
			string sqlQuery = "INSERT INTO Plantilla (plantillaid, nombre, descripcion, medioid, plantillaxml) " +
 "VALUES (COALESCE(@plantillaid, '0'), COALESCE(@nombre, ''), @descripcion, COALESCE(@medioid, '0'), COALESCE(@plantillaxml, ''))";
			
            
            
			using(DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlQuery))
			{
				DatabaseObj.Current.AddParameter(dbCommand, "@plantillaid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, "", DataRowVersion.Current, obj.PlantillaID);
				DatabaseObj.Current.AddParameter(dbCommand, "@nombre", DbType.String, 150, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Current, obj.Nombre);
				// A null description is sent as DBNull, while Nombre and PlantillaXML are passed
				// through unchanged.
				DatabaseObj.Current.AddParameter(dbCommand, "@descripcion", DbType.String, 500, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Current, obj.Descripcion == null ? 
	DBNull.Value : (object) obj.Descripcion);
				DatabaseObj.Current.AddParameter(dbCommand, "@medioid", DbType.Int16, 0, ParameterDirection.Input, true, 5, 0, "", DataRowVersion.Current, obj.MedioID);
				DatabaseObj.Current.AddParameter(dbCommand, "@plantillaxml", DbType.String, 1073741823, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Current, obj.PlantillaXML);
				DatabaseObj.Current.ExecuteNonQuery(dbCommand);
			}
		}

		/// <summary>
		/// Updates an instance of PlantillaRow to back end database
		/// </summary>
		/// <param name="obj">PlantillaRow instance</param>
		public static void Update(PlantillaRow obj)
		{
			// PlantillaID appears only in the WHERE clause, so Update rewrites the name,
			// description, MedioID and XML of an existing row but cannot change its key.
			string sqlQuery = "UPDATE Plantilla SET " +
 "nombre = COALESCE(@nombre,''), " +
 "descripcion = @descripcion, " +
 "medioid = COALESCE(@medioid,'0'), " +
 "plantillaxml = COALESCE(@plantillaxml,'') " +
 "WHERE plantillaid = @plantillaid";


			using(DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlQuery))
			{
				DatabaseObj.Current.AddParameter(dbCommand, "@plantillaid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, "", DataRowVersion.Current, obj.PlantillaID);
				DatabaseObj.Current.AddParameter(dbCommand, "@nombre", DbType.String, 150, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Current, obj.Nombre);
				DatabaseObj.Current.AddParameter(dbCommand, "@descripcion", DbType.String, 500, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Current, obj.Descripcion == null ? 
DBNull.Value : (object) obj.Descripcion);
				DatabaseObj.Current.AddParameter(dbCommand, "@medioid", DbType.Int16, 0, ParameterDirection.Input, true, 5, 0, "", DataRowVersion.Current, obj.MedioID);
				DatabaseObj.Current.AddParameter(dbCommand, "@plantillaxml", DbType.String, 1073741823, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Current, obj.PlantillaXML);
				// Zero changed rows, for example after the template was deleted by another call,
				// raise DBConcurrencyException.
				if (DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1)
					throw new DBConcurrencyException();
			}
		}

		/// <summary>
		/// Deletes an instance of PlantillaRow via PlantillaRowKey to back end database
		/// </summary>
		/// <param name="objKey">PlantillaRowKey instance</param>
		public static void Delete(PlantillaRowKey objKey)
		{
			string sqlQuery = "DELETE FROM Plantilla WHERE plantillaid = @plantillaid";

			using(DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlQuery))
			{
				DatabaseObj.Current.AddInParameter(dbCommand, "@plantillaid", DbType.Int32, objKey.PlantillaID);
				// Deleting an ID that is already gone affects no rows and raises
				// DBConcurrencyException.
				if (DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1)
					throw new DBConcurrencyException();
			}
		}
		#endregion
	}
}
