/*
 * Moves BonoLinea rows between the embedded database and BonoLineaRow objects, using parameterized
 * SQL run on the shared DatabaseObj.Current instance. Get and GetList both pass each reader row
 * through Read, so the column order of their SELECT lists must match the ordinals Read uses.
 * Insert writes the row and then sets the object's key from the identity it generated. Update
 * and Delete throw DBConcurrencyException unless exactly one row is affected. Each method builds
 * its own command, so the calls can be made in any order.
 */
#pragma warning disable 1591

namespace ixsaNex.Pridabex.DalCompact {
	using System;
	using System.Collections;
	using System.Data;
	using System.Data.Common;
	using System.Data.SqlServerCe;
	using System.Transactions;

	using ixsaNex.Pridabex.Biz.Data;
	using ixsaNex.Pridabex.Data.Entities;

	/// <summary>
	/// Class   : BonoLineaRowDAL
	/// ---------------------------------------------------------------------------
	/// <para>
	///  This is an ADO.NET data access class for read, insert, update and delete
	///  individual row from "BonoLinea" table.
	/// </para>
	/// </summary>
	///
	internal class BonoLineaRowDAL {


		#region Read

		/// <summary>
		/// Read a row in BonoLinea into a BonoLineaRow object from the specified data reader.
		/// </summary>
		public static void Read(BonoLineaRow obj, IDataRecord dr) {
			// Ordinals 0 to 5 follow the SELECT lists in Get and GetList, so adding or reordering
			// a column there means changing these indexes as well.
			obj.BonoLineaID = (System.Int32)dr.GetInt32(0);
			obj.BonoID = (System.Int64)dr.GetInt64(1);
			obj.ServicioID1 = (System.Int64)dr.GetInt64(2);
			obj.Cantidad1 = (System.Int32)dr.GetInt32(3);
			// The second service and its quantity are optional. A DBNull column becomes null on
			// the object, which mirrors the DBNull.Value that Insert and Update send when these
			// properties have no value.
			obj.ServicioID2 = (System.Int64?)(dr.IsDBNull(4) ? (System.Int64?)null : dr.GetInt64(4));
			obj.Cantidad2 = (System.Int32?)(dr.IsDBNull(5) ? (System.Int32?)null : dr.GetInt32(5));
		}

		#endregion

		#region Get

		/// <summary>
		/// Get a row from BonoLinea that matches the specified key into a BonoLineaRow row object.
		/// </summary>
		/// <param name="objKey">A BonoLineaRowKey instance that contain primary key values to match the row to get.</param>
		/// <param name="obj">the BonoLineaRow to read data into.</param>
		public static void Get(BonoLineaRowKey objKey, BonoLineaRow obj) {
			string sqlCmd = "SELECT bonoLineaID, bonoID, servicioID1, cantidad1, servicioID2, cantidad2 FROM BonoLinea WHERE bonoLineaID = @bonoLineaID";
			using (DbCommand dbCmd = DatabaseObj.Current.GetSqlStringCommand(sqlCmd)) {
				DatabaseObj.Current.AddInParameter(dbCmd, "@bonolineaid", DbType.Int32, objKey.BonoLineaID);
				using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCmd)) {
					// Only the first matching row is read, because the WHERE clause filters on the
					// single key column.
					if (dr.Read()) {
						DalCompact.BonoLineaRowDAL.Read(obj, dr);
					} else {
						// A key with no matching row throws ArgumentException before Read runs, so
						// obj keeps whatever values it had.
						throw new System.ArgumentException();
					}
				}
			}
		}

		#endregion

		#region GetList

		/// <summary>
		/// Get all rows from "BonoLinea" table into a BonoLineaRow collection.
		/// </summary>
		/// <param name="collection">An IList instance to which BonoLineaRow objects are to be added. </param>
		public static void GetList(System.Collections.IList collection) {
			string sqlCmd = "SELECT bonoLineaID, bonoID, servicioID1, cantidad1, servicioID2, cantidad2 FROM BonoLinea";
			using (DbCommand dbCmd = DatabaseObj.Current.GetSqlStringCommand(sqlCmd)) {
				using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCmd)) {
					// Rows are appended to whatever the caller's list already holds, because the
					// list is never cleared. An empty table adds nothing.
					while (dr.Read()) {
						BonoLineaRow obj = new BonoLineaRow();
						DalCompact.BonoLineaRowDAL.Read(obj, dr);
						collection.Add(obj);
					}
				}
			}
		}

		#endregion

		#region Insert

		/// <summary>
		/// Insert a row into the BonoLinea table.
		/// </summary>
		/// <param name="obj">The BonoLineaRow object to insert.</param>
		public static void Insert(BonoLineaRow obj) {
			#region SQL
			// If a parameter for one of the three required columns arrives as NULL, COALESCE
			// stores '0' in its place. The second service and quantity may stay NULL. bonoLineaID
			// is not listed, so the database supplies it.
			string sqlCmd = "INSERT INTO BonoLinea (bonoid, servicioid1, cantidad1, servicioid2, cantidad2) VALUES (COALESCE(@bonoid, '0'), COALESCE(@servicioid1, '0'), COALESCE(@cantidad1, '0'), @servicioid2, @cantidad2)";
			using (DbCommand dbCmd = DatabaseObj.Current.GetSqlStringCommand(sqlCmd)) {
				// The Enterprise Library overload takes size, direction, nullability, precision and
				// scale in that order. Precision 19 covers any Int64 and precision 10 covers any
				// Int32.
				DatabaseObj.Current.AddParameter(dbCmd, "@bonoid", DbType.Int64, 0, ParameterDirection.Input, true, 19, 0, null, DataRowVersion.Current, obj.BonoID);
				DatabaseObj.Current.AddParameter(dbCmd, "@servicioid1", DbType.Int64, 0, ParameterDirection.Input, true, 19, 0, null, DataRowVersion.Current, obj.ServicioID1);
				DatabaseObj.Current.AddParameter(dbCmd, "@cantidad1", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.Cantidad1);
				DatabaseObj.Current.AddParameter(dbCmd, "@servicioid2", DbType.Int64, 0, ParameterDirection.Input, true, 19, 0, null, DataRowVersion.Current, obj.ServicioID2.HasValue ? obj.ServicioID2 : (object)DBNull.Value);
				DatabaseObj.Current.AddParameter(dbCmd, "@cantidad2", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.Cantidad2.HasValue ? obj.Cantidad2 : (object)DBNull.Value);

				#endregion

				int result;
				// Both commands share the scope's connection, so @@IDENTITY is this insert's key.
				using (TransactionScope scope = new TransactionScope()) {
					// The insert must run before the @@IDENTITY query below, which reads its key.
					result = DatabaseObj.Current.ExecuteNonQuery(dbCmd);

					// get back the primary key value
					result = Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(System.Data.CommandType.Text, "SELECT @@IDENTITY"));
					scope.Complete();
				}
				obj.BonoLineaID = result;
			}
		}

		#endregion

		#region Update

		/// <summary>
		/// Update a row in the BonoLinea table.
		/// </summary>
		/// <param name="obj">The BonoLineaRow object to update.</param>
		public static void Update(BonoLineaRow obj) {
			#region SQL
			string sqlCmd = "UPDATE BonoLinea SET bonoid = COALESCE(@bonoid,'0'), servicioid1 = COALESCE(@servicioid1,'0'), cantidad1 = COALESCE(@cantidad1,'0'), servicioid2 = @servicioid2, cantidad2 = @cantidad2 WHERE bonolineaid = @bonolineaid";
			using (DbCommand dbCmd = DatabaseObj.Current.GetSqlStringCommand(sqlCmd)) {
				DatabaseObj.Current.AddParameter(dbCmd, "@bonolineaid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.BonoLineaID);
				DatabaseObj.Current.AddParameter(dbCmd, "@bonoid", DbType.Int64, 0, ParameterDirection.Input, true, 19, 0, null, DataRowVersion.Current, obj.BonoID);
				DatabaseObj.Current.AddParameter(dbCmd, "@servicioid1", DbType.Int64, 0, ParameterDirection.Input, true, 19, 0, null, DataRowVersion.Current, obj.ServicioID1);
				DatabaseObj.Current.AddParameter(dbCmd, "@cantidad1", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.Cantidad1);
				DatabaseObj.Current.AddParameter(dbCmd, "@servicioid2", DbType.Int64, 0, ParameterDirection.Input, true, 19, 0, null, DataRowVersion.Current, obj.ServicioID2.HasValue ? obj.ServicioID2 : (object)DBNull.Value);
				DatabaseObj.Current.AddParameter(dbCmd, "@cantidad2", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.Cantidad2.HasValue ? obj.Cantidad2 : (object)DBNull.Value);

				#endregion

				// Any affected count other than one throws DBConcurrencyException. For example,
				// the count is 0 when no row has this key.
				if (DatabaseObj.Current.ExecuteNonQuery(dbCmd) != 1) {
					throw new DBConcurrencyException();
				}
			}
		}

		#endregion

		#region Delete

		/// <summary>
		/// Delete a row from the BonoLinea table.
		/// </summary>
		/// <param name="objKey">The BonoLineaRow key object to delete.</param>
		public static void Delete(BonoLineaRowKey objKey) {
			string sqlCmd = "DELETE FROM BonoLinea WHERE bonolineaid = @bonolineaid";
			using (DbCommand dbCmd = DatabaseObj.Current.GetSqlStringCommand(sqlCmd)) {
				DatabaseObj.Current.AddInParameter(dbCmd, "@bonolineaid", DbType.Int32, objKey.BonoLineaID);
				// A key that is already gone deletes 0 rows and throws instead of passing
				// silently.
				if (DatabaseObj.Current.ExecuteNonQuery(dbCmd) != 1) {
					throw new DBConcurrencyException();
				}
			}
		}

		#endregion

	}

}
#pragma warning restore 1591
