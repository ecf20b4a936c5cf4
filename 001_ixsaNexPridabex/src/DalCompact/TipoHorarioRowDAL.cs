/*
 * Maps the TipoHorario table to TipoHorarioRow objects through static methods that each build a
 * parameterized SQL command on the shared DatabaseObj.Current database and run it. Read is the
 * single column-to-property mapping that Get and GetList both call, so their SELECT lists must
 * keep the same seven columns in the same order. Insert lets the database generate the key and
 * then copies it back into the object. Update and Delete find the row by TipoHorarioID and treat
 * any affected-row count other than one as a concurrency failure. No state is kept between calls.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.Text;
using System.Data.SqlClient;
using System.Transactions;
using ixsaNex.Pridabex.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ixsaNex.Pridabex.Data.Entities;
using ixsaNex.Pridabex.Biz.Data;

namespace ixsaNex.Pridabex.DalCompact
{
	/// <summary>
	/// Data Access logic for <see cref="TipoHorarioRow"/>
	/// </summary>
	internal class TipoHorarioRowDAL
	{

		#region Factory Constructors

		/// <summary>
		/// Reads a TipoHorarioRow from an open IDataReader
		/// </summary>
		/// <param name="obj">TipoHorarioRow instance</param>
		/// <param name="dr">open IDataReader positioned to read the row</param>
		public static void Read(TipoHorarioRow obj, IDataRecord dr)
		{
			// Ordinals follow the SELECT column order used by Get and GetList. The ID here and the
			// flag at ordinal 6 are read without a NULL check, so a NULL in either column makes
			// the typed getter throw.
			obj.TipoHorarioID = dr.GetInt32(0);
			// The four text columns map DBNull to a C# null so optional schedule fields survive
			// the round trip, and Insert and Update turn null back into DBNull.
			obj.Descripcion = !dr.IsDBNull(1) ? dr.GetString(1) : null;
			obj.HoraInicio1 = !dr.IsDBNull(2) ? dr.GetString(2) : null;
			obj.HoraFin1 = !dr.IsDBNull(3) ? dr.GetString(3) : null;
			obj.HoraInicio2 = !dr.IsDBNull(4) ? dr.GetString(4) : null;
			obj.HoraFin2 = !dr.IsDBNull(5) ? dr.GetString(5) : null;
			obj.Predeterminado = dr.GetBoolean(6);
		}

		#endregion

		#region Get Methods
		/// <summary>
		/// Retrieves an instance of TipoHorarioRow via TipoHorarioRowKey
		/// </summary>
		/// <param name="obj">TipoHorarioRow instance</param>
		/// <param name="objKey">TipoHorarioRowKey instance</param>
		public static void Get(TipoHorarioRowKey objKey, TipoHorarioRow obj)
		{
			string sqlQuery = "SELECT tipoHorarioID, descripcion, horaInicio1, horaFin1, horaInicio2, horaFin2, predeterminado " +
 "FROM TipoHorario " +
 "WHERE tipoHorarioID = @tipoHorarioID";

			using(DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlQuery))
			{
				// The parameter is bound from the key object only, so any TipoHorarioID already
				// held by obj plays no part in the lookup and is overwritten by Read.
				DatabaseObj.Current.AddInParameter(dbCommand, "@tipohorarioid", DbType.Int32, objKey.TipoHorarioID);

				using(IDataReader R = DatabaseObj.Current.ExecuteReader(dbCommand))
				{
					// Only the first row is used; when no row has the key, an ArgumentException is
					// thrown and obj is left unchanged.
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
			string sqlQuery = "SELECT tipoHorarioID, descripcion, horaInicio1, horaFin1, horaInicio2, horaFin2, predeterminado FROM TipoHorario";


			using(DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlQuery))
			{
				using(IDataReader R = DatabaseObj.Current.ExecuteReader(dbCommand))
				{
					// Appends one new TipoHorarioRow per row to whatever the collection already
					// holds; an empty table leaves it untouched.
					while (R.Read())
					{
						TipoHorarioRow obj = new TipoHorarioRow();
						Read(obj, R);
						collection.Add(obj);
					}
				}
			}
		}

		#endregion

		#region Insert, Update & Delete Methods

		/// <summary>
		/// Inserts an instance of TipoHorarioRow to back end database
		/// </summary>
		/// <param name="obj">TipoHorarioRow instance</param>
		public static void Insert(TipoHorarioRow obj)
		{
			// The key column is left out of the column list so the database assigns it, and every
			// nullable string becomes DBNull when its property is null.
			string sqlQuery = "INSERT INTO TipoHorario (descripcion, horainicio1, horafin1, horainicio2, horafin2, predeterminado) " +
 "VALUES (@descripcion, @horainicio1, @horafin1, @horainicio2, @horafin2, COALESCE(@predeterminado, ''))";
			
            
            
			using(DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlQuery))
			{
				DatabaseObj.Current.AddParameter(dbCommand, "@descripcion", DbType.String, 50, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Current, obj.Descripcion == null ? DBNull.Value : (object) obj.Descripcion);
				DatabaseObj.Current.AddParameter(dbCommand, "@horainicio1", DbType.String, 50, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Current, obj.HoraInicio1 == null ? DBNull.Value : (object) obj.HoraInicio1);
				DatabaseObj.Current.AddParameter(dbCommand, "@horafin1", DbType.String, 50, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Current, obj.HoraFin1 == null ? DBNull.Value : (object) obj.HoraFin1);
				DatabaseObj.Current.AddParameter(dbCommand, "@horainicio2", DbType.String, 50, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Current, obj.HoraInicio2 == null ? DBNull.Value : (object) obj.HoraInicio2);
				DatabaseObj.Current.AddParameter(dbCommand, "@horafin2", DbType.String, 50, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Current, obj.HoraFin2 == null ? DBNull.Value : (object) obj.HoraFin2);
				DatabaseObj.Current.AddParameter(dbCommand, "@predeterminado", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Current, obj.Predeterminado);
				int result;
				// Both commands share the scope's connection, so @@IDENTITY is this insert's key.
				using(TransactionScope scope = new TransactionScope())
				{
					result = DatabaseObj.Current.ExecuteNonQuery(dbCommand);
					// The affected-row count from the insert is replaced by the identity it generated,
					// which is taken as the new row's key.
					result = Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(System.Data.CommandType.Text, @"SELECT @@IDENTITY"));
					scope.Complete();
				}
				obj.TipoHorarioID = result;
			}
		}

		/// <summary>
		/// Updates an instance of TipoHorarioRow to back end database
		/// </summary>
		/// <param name="obj">TipoHorarioRow instance</param>
		public static void Update(TipoHorarioRow obj)
		{
			string sqlQuery = "UPDATE TipoHorario SET " +
 "descripcion = @descripcion, " +
 "horainicio1 = @horainicio1, " +
 "horafin1 = @horafin1, " +
 "horainicio2 = @horainicio2, " +
 "horafin2 = @horafin2, " +
 "predeterminado = COALESCE(@predeterminado,'') " +
 "WHERE tipohorarioid = @tipohorarioid" +
 "";


			using(DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlQuery))
			{
				// The key parameter only selects the row in the WHERE clause and is never
				// assigned, so Update cannot change a row's ID.
				DatabaseObj.Current.AddParameter(dbCommand, "@tipohorarioid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, "", DataRowVersion.Current, obj.TipoHorarioID);
				DatabaseObj.Current.AddParameter(dbCommand, "@descripcion", DbType.String, 50, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Current, obj.Descripcion == null ? DBNull.Value : (object) obj.Descripcion);
				DatabaseObj.Current.AddParameter(dbCommand, "@horainicio1", DbType.String, 50, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Current, obj.HoraInicio1 == null ? DBNull.Value : (object) obj.HoraInicio1);
				DatabaseObj.Current.AddParameter(dbCommand, "@horafin1", DbType.String, 50, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Current, obj.HoraFin1 == null ? DBNull.Value : (object) obj.HoraFin1);
				DatabaseObj.Current.AddParameter(dbCommand, "@horainicio2", DbType.String, 50, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Current, obj.HoraInicio2 == null ? DBNull.Value : (object) obj.HoraInicio2);
				DatabaseObj.Current.AddParameter(dbCommand, "@horafin2", DbType.String, 50, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Current, obj.HoraFin2 == null ? DBNull.Value : (object) obj.HoraFin2);
				DatabaseObj.Current.AddParameter(dbCommand, "@predeterminado", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Current, obj.Predeterminado);
				// Exactly one row must change; zero, as when another call already deleted this ID,
				// raises DBConcurrencyException.
				if (DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1)
					throw new DBConcurrencyException();
			}
		}

		/// <summary>
		/// Deletes an instance of TipoHorarioRow via TipoHorarioRowKey to back end database
		/// </summary>
		/// <param name="objKey">TipoHorarioRowKey instance</param>
		public static void Delete(TipoHorarioRowKey objKey)
		{
			string sqlQuery = "DELETE FROM TipoHorario WHERE tipohorarioid = @tipohorarioid";

			using(DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlQuery))
			{
				DatabaseObj.Current.AddInParameter(dbCommand, "@tipohorarioid", DbType.Int32, objKey.TipoHorarioID);
				// Deleting a key that no longer exists affects zero rows and so raises
				// DBConcurrencyException instead of passing silently.
				if (DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1)
					throw new DBConcurrencyException();
			}
		}
		#endregion
	}
}
