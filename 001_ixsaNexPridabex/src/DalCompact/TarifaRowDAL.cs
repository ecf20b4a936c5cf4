/*
 * Handles the Tarifa table, whose rows hold only a key and an active flag, by moving rows to and
 * from TarifaRow objects with parameterized SQL on DatabaseObj.Current. Read is shared by Get and
 * GetList. Insert takes the new key from the highest TarifaID after writing the row. Update and
 * Delete treat any affected-row count other than one as a concurrency failure.
 */
#pragma warning disable 1591

namespace ixsaNex.Pridabex.DalCompact {
	using System;
	using System.Collections;
	using System.Data;
	using System.Data.Common;
	using System.Data.SqlServerCe;

	using ixsaNex.Pridabex.Biz.Data;
	using ixsaNex.Pridabex.Data.Entities;

	/// <summary>
	/// Class   : TarifaRowDAL
	/// ---------------------------------------------------------------------------
	/// <para>
	///  This is an ADO.NET data access class for read, insert, update and delete
	///  individual row from "Tarifa" table.
	/// </para>
	/// </summary>
	///
	internal class TarifaRowDAL {


		#region Read

		/// <summary>
		/// Read a row in Tarifa into a TarifaRow object from the specified data reader.
		/// </summary>
		public static void Read(TarifaRow obj, IDataRecord dr) {
			// Ordinal 0 is the key and ordinal 1 is the flag, matching both SELECT lists.
			// GetBoolean returns the stored flag as true or false.
			obj.TarifaID = (System.Int32)dr.GetInt32(0);
			obj.Activa = (System.Boolean)dr.GetBoolean(1);
		}

		#endregion

		#region Get

		/// <summary>
		/// Get a row from Tarifa that matches the specified key into a TarifaRow row object.
		/// </summary>
		/// <param name="objKey">A TarifaRowKey instance that contain primary key values to match the row to get.</param>
		/// <param name="obj">the TarifaRow to read data into.</param>
		public static void Get(TarifaRowKey objKey, TarifaRow obj) {
			string sqlCmd = "SELECT tarifaID, activa FROM Tarifa WHERE tarifaID = @tarifaID";
			using (DbCommand dbCmd = DatabaseObj.Current.GetSqlStringCommand(sqlCmd)) {
				DatabaseObj.Current.AddInParameter(dbCmd, "@tarifaid", DbType.Int32, objKey.TarifaID);
				using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCmd)) {
					if (dr.Read()) {
						DalCompact.TarifaRowDAL.Read(obj, dr);
					} else {
						// A key with no matching row throws ArgumentException before Read is
						// called, so obj is not changed.
						throw new System.ArgumentException();
					}
				}
			}
		}

		#endregion

		#region GetList

		/// <summary>
		/// Get all rows from "Tarifa" table into a TarifaRow collection.
		/// </summary>
		/// <param name="collection">An IList instance to which TarifaRow objects are to be added. </param>
		public static void GetList(System.Collections.IList collection) {
			string sqlCmd = "SELECT tarifaID, activa FROM Tarifa";
			using (DbCommand dbCmd = DatabaseObj.Current.GetSqlStringCommand(sqlCmd)) {
				using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCmd)) {
					// Each row is appended to the caller's list without clearing it first. An
					// empty table adds nothing.
					while (dr.Read()) {
						TarifaRow obj = new TarifaRow();
						DalCompact.TarifaRowDAL.Read(obj, dr);
						collection.Add(obj);
					}
				}
			}
		}

		#endregion

		#region Insert

		/// <summary>
		/// Insert a row into the Tarifa table.
		/// </summary>
		/// <param name="obj">The TarifaRow object to insert.</param>
		public static void Insert(TarifaRow obj) {
			#region SQL
			// Only activa is supplied. The database assigns tarifaID, which is read back after the
			// insert.
			string sqlCmd = "INSERT INTO Tarifa (activa) VALUES (COALESCE(@activa, ''))";
			using (DbCommand dbCmd = DatabaseObj.Current.GetSqlStringCommand(sqlCmd)) {
				DatabaseObj.Current.AddParameter(dbCmd, "@activa", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Activa);

				#endregion

				int result;
				// This must run before the MAX query so that the query sees the new price list.
				result = DatabaseObj.Current.ExecuteNonQuery(dbCmd);

				// get back the primary key value
				result = (int) DatabaseObj.Current.ExecuteScalar(System.Data.CommandType.Text, "SELECT MAX(TarifaID) FROM Tarifa");
				// The key is taken as the highest TarifaID. For example, with lists 1 to 3 stored, the
				// insert creates 4 and obj.TarifaID becomes 4.
				obj.TarifaID = result;
			}
		}

		#endregion

		#region Update

		/// <summary>
		/// Update a row in the Tarifa table.
		/// </summary>
		/// <param name="obj">The TarifaRow object to update.</param>
		public static void Update(TarifaRow obj) {
			#region SQL
			string sqlCmd = "UPDATE Tarifa SET activa = COALESCE(@activa,'0') WHERE tarifaid = @tarifaid";
			using (DbCommand dbCmd = DatabaseObj.Current.GetSqlStringCommand(sqlCmd)) {
				DatabaseObj.Current.AddParameter(dbCmd, "@tarifaid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.TarifaID);
				// A Boolean parameter takes no size, precision or scale, hence the zeros.
				DatabaseObj.Current.AddParameter(dbCmd, "@activa", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Activa);

				#endregion

				// If no row with this TarifaID exists, 0 rows change and DBConcurrencyException is
				// thrown.
				if (DatabaseObj.Current.ExecuteNonQuery(dbCmd) != 1) {
					throw new DBConcurrencyException();
				}
			}
		}

		#endregion

		#region Delete

		/// <summary>
		/// Delete a row from the Tarifa table.
		/// </summary>
		/// <param name="objKey">The TarifaRow key object to delete.</param>
		public static void Delete(TarifaRowKey objKey) {
		#region SQL
			string sqlCmd = "DELETE FROM Tarifa WHERE tarifaid = @tarifaid";
			#endregion
			using (DbCommand dbCmd = DatabaseObj.Current.GetSqlStringCommand(sqlCmd)) {
				DatabaseObj.Current.AddInParameter(dbCmd, "@tarifaid", DbType.Int32, objKey.TarifaID);
				// A key that was already removed deletes 0 rows and throws DBConcurrencyException.
				if (DatabaseObj.Current.ExecuteNonQuery(dbCmd) != 1) {
					throw new DBConcurrencyException();
				}
			}
		}

		#endregion

	}

}
#pragma warning restore 1591
