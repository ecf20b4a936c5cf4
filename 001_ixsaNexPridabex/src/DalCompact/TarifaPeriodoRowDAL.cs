/*
 * Reads and writes TarifaPeriodo rows as TarifaPeriodoRow objects; each row ties a price list to a
 * day and to a start and end hour stored as text. Get and GetList share Read to turn reader rows
 * into objects, so their column order must agree with its ordinals. Insert adds the row and then
 * fills in the object's key from the identity it generated. Update rewrites every column of one
 * row by key, and Delete removes one row. Both throw DBConcurrencyException unless exactly one row
 * changes.
 */
#pragma warning disable 1591

namespace ixsaNex.Pridabex.DalCompact {

	using System;
	using System.Collections;
	using System.Data;
	using System.Data.Common;
	using System.Data.SqlServerCe;
	using System.Text;
	using System.Transactions;

	using ixsaNex.Pridabex.Biz.Data;
	using ixsaNex.Pridabex.Data.Entities;

	/// <summary>
	/// Class   : TarifaPeriodoRowDAL
	/// ---------------------------------------------------------------------------
	/// <para>
	///  This is an ADO.NET data access class for read, insert, update and delete
	///  individual row from "TarifaPeriodo" table.
	/// </para>
	/// </summary>
	///
	internal class TarifaPeriodoRowDAL {


		#region Read

		/// <summary>
		/// Read a row in TarifaPeriodo into a TarifaPeriodoRow object from the specified data reader.
		/// </summary>
		public static void Read(TarifaPeriodoRow obj, IDataRecord dr) {
			// Columns are read by position: tarifaPeriodoID, tarifaID, dia, horaInicial,
			// horaFinal. The hours are plain strings, and GetString throws on a NULL column, so
			// both hour columns must be filled.
			obj.TarifaPeriodoID = (System.Int32)dr.GetInt32(0);
			obj.TarifaID = (System.Int32)dr.GetInt32(1);
			obj.Dia = (System.Int32)dr.GetInt32(2);
			obj.HoraInicial = dr.GetString(3);
			obj.HoraFinal = dr.GetString(4);
		}

		#endregion

		#region Get

		/// <summary>
		/// Get a row from TarifaPeriodo that matches the specified key into a TarifaPeriodoRow row object.
		/// </summary>
		/// <param name="objKey">A TarifaPeriodoRowKey instance that contain primary key values to match the row to get.</param>
		/// <param name="obj">the TarifaPeriodoRow to read data into.</param>
		public static void Get(TarifaPeriodoRowKey objKey, TarifaPeriodoRow obj) {
			string sqlCmd = "SELECT tarifaPeriodoID, tarifaID, dia, horaInicial, horaFinal FROM TarifaPeriodo WHERE tarifaPeriodoID = @tarifaPeriodoID";
			using (DbCommand dbCmd = DatabaseObj.Current.GetSqlStringCommand(sqlCmd)) {
				DatabaseObj.Current.AddInParameter(dbCmd, "@tarifaperiodoid", DbType.Int32, objKey.TarifaPeriodoID);
				using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCmd)) {
					if (dr.Read()) {
						DalCompact.TarifaPeriodoRowDAL.Read(obj, dr);
					} else {
						// A key with no matching row throws ArgumentException, and obj keeps its
						// earlier values.
						throw new System.ArgumentException();
					}
				}
			}
		}

		#endregion

		#region GetList

		/// <summary>
		/// Get all rows from "TarifaPeriodo" table into a TarifaPeriodoRow collection.
		/// </summary>
		/// <param name="collection">An IList instance to which TarifaPeriodoRow objects are to be added. </param>
		public static void GetList(System.Collections.IList collection) {
			string sqlCmd = "SELECT tarifaPeriodoID, tarifaID, dia, horaInicial, horaFinal FROM TarifaPeriodo";
			using (DbCommand dbCmd = DatabaseObj.Current.GetSqlStringCommand(sqlCmd)) {
				using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCmd)) {
					// New objects are added after anything already in the caller's list. An empty
					// table leaves the list unchanged.
					while (dr.Read()) {
						TarifaPeriodoRow obj = new TarifaPeriodoRow();
						DalCompact.TarifaPeriodoRowDAL.Read(obj, dr);
						collection.Add(obj);
					}
				}
			}
		}

		#endregion

		#region Insert

		/// <summary>
		/// Insert a row into the TarifaPeriodo table.
		/// </summary>
		/// <param name="obj">The TarifaPeriodoRow object to insert.</param>
		public static void Insert(TarifaPeriodoRow obj) {
			#region SQL
			// A NULL tarifaid or dia is stored as '0', and a NULL hour as an empty string, so the
			// insert never leaves these columns NULL.
			string sqlCmd = "INSERT INTO TarifaPeriodo (tarifaid, dia, horainicial, horafinal) VALUES (COALESCE(@tarifaid, '0'), COALESCE(@dia, '0'), COALESCE(@horainicial, ''), COALESCE(@horafinal, ''))";
			using (DbCommand dbCmd = DatabaseObj.Current.GetSqlStringCommand(sqlCmd)) {
				DatabaseObj.Current.AddParameter(dbCmd, "@tarifaid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.TarifaID);
				DatabaseObj.Current.AddParameter(dbCmd, "@dia", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.Dia);
				// The hour parameters are strings limited to size 50. Precision and scale do not apply
				// to them, hence the zeros.
				DatabaseObj.Current.AddParameter(dbCmd, "@horainicial", DbType.String, 50, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.HoraInicial);
				DatabaseObj.Current.AddParameter(dbCmd, "@horafinal", DbType.String, 50, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.HoraFinal);

				#endregion

				int result;
				// Both commands share the scope's connection, so @@IDENTITY is this insert's key.
				using (TransactionScope scope = new TransactionScope()) {
					// The insert must complete before the @@IDENTITY query below, which would otherwise return
					// an earlier key or none.
					result = DatabaseObj.Current.ExecuteNonQuery(dbCmd);

					// get back the primary key value
					result = Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(System.Data.CommandType.Text, "SELECT @@IDENTITY"));
					scope.Complete();
				}
				obj.TarifaPeriodoID = result;
			}
		}

		#endregion

		#region Update

		/// <summary>
		/// Update a row in the TarifaPeriodo table.
		/// </summary>
		/// <param name="obj">The TarifaPeriodoRow object to update.</param>
		public static void Update(TarifaPeriodoRow obj) {
			#region SQL
			// As in Insert, a NULL horainicial or horafinal is stored as an empty string.
			string sqlCmd = "UPDATE TarifaPeriodo SET tarifaid = COALESCE(@tarifaid,'0'), dia = COALESCE(@dia,'0'), horainicial = COALESCE(@horainicial,''), horafinal = COALESCE(@horafinal,'') WHERE tarifaperiodoid = @tarifaperiodoid";
			using (DbCommand dbCmd = DatabaseObj.Current.GetSqlStringCommand(sqlCmd)) {
				DatabaseObj.Current.AddParameter(dbCmd, "@tarifaperiodoid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.TarifaPeriodoID);
				DatabaseObj.Current.AddParameter(dbCmd, "@tarifaid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.TarifaID);
				DatabaseObj.Current.AddParameter(dbCmd, "@dia", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.Dia);
				DatabaseObj.Current.AddParameter(dbCmd, "@horainicial", DbType.String, 50, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.HoraInicial);
				DatabaseObj.Current.AddParameter(dbCmd, "@horafinal", DbType.String, 50, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.HoraFinal);

				#endregion

				// An affected count other than one, such as 0 for a key that is no longer present,
				// throws DBConcurrencyException.
				if (DatabaseObj.Current.ExecuteNonQuery(dbCmd) != 1) {
					throw new DBConcurrencyException();
				}
			}
		}

		#endregion

		#region Delete

		/// <summary>
		/// Delete a row from the TarifaPeriodo table.
		/// </summary>
		/// <param name="objKey">The TarifaPeriodoRow key object to delete.</param>
		public static void Delete(TarifaPeriodoRowKey objKey) {
			string sqlCmd = "DELETE FROM TarifaPeriodo WHERE tarifaperiodoid = @tarifaperiodoid";
			using (DbCommand dbCmd = DatabaseObj.Current.GetSqlStringCommand(sqlCmd)) {
				DatabaseObj.Current.AddInParameter(dbCmd, "@tarifaperiodoid", DbType.Int32, objKey.TarifaPeriodoID);
				// A delete that removes no row throws DBConcurrencyException instead of returning
				// quietly.
				if (DatabaseObj.Current.ExecuteNonQuery(dbCmd) != 1) {
					throw new DBConcurrencyException();
				}
			}
		}

		#endregion

	}

}
#pragma warning restore 1591
