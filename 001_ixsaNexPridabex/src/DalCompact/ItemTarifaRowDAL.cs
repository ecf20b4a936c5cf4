/*
 * Maps ItemTarifa rows, each pairing an item with a price list and a price, to ItemTarifaRow
 * objects using parameterized SQL on DatabaseObj.Current. Read turns one reader row into an object
 * and serves both Get, which expects a match for one key, and GetList, which loads the whole
 * table. Insert reads back the identity it generated. Update and Delete
 * require exactly one affected row and otherwise throw DBConcurrencyException.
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
	/// Class   : ItemTarifaRowDAL
	/// ---------------------------------------------------------------------------
	/// <para>
	///  This is an ADO.NET data access class for read, insert, update and delete
	///  individual row from "ItemTarifa" table.
	/// </para>
	/// </summary>
	///
	internal class ItemTarifaRowDAL {


		#region Read

		/// <summary>
		/// Read a row in ItemTarifa into a ItemTarifaRow object from the specified data reader.
		/// </summary>
		public static void Read(ItemTarifaRow obj, IDataRecord dr) {
			// The indexes match the column order of the SELECT lists below. pvp is read with
			// GetDecimal, so that column must hold a type the reader can return as a decimal.
			obj.ItemTarifaID = (System.Int32)dr.GetInt32(0);
			obj.ItemID = (System.Int64)dr.GetInt64(1);
			obj.TarifaID = (System.Int32)dr.GetInt32(2);
			obj.Pvp = (System.Decimal)dr.GetDecimal(3);
		}

		#endregion

		#region Get

		/// <summary>
		/// Get a row from ItemTarifa that matches the specified key into a ItemTarifaRow row object.
		/// </summary>
		/// <param name="objKey">A ItemTarifaRowKey instance that contain primary key values to match the row to get.</param>
		/// <param name="obj">the ItemTarifaRow to read data into.</param>
		public static void Get(ItemTarifaRowKey objKey, ItemTarifaRow obj) {
			string sqlCmd = "SELECT itemTarifaID, itemID, tarifaID, pvp FROM ItemTarifa WHERE itemTarifaID = @itemTarifaID";
			using (DbCommand dbCmd = DatabaseObj.Current.GetSqlStringCommand(sqlCmd)) {
				DatabaseObj.Current.AddInParameter(dbCmd, "@itemtarifaid", DbType.Int32, objKey.ItemTarifaID);
				using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCmd)) {
					if (dr.Read()) {
						DalCompact.ItemTarifaRowDAL.Read(obj, dr);
					} else {
						// If no row matches the key, ArgumentException is thrown and obj is left
						// untouched.
						throw new System.ArgumentException();
					}
				}
			}
		}

		#endregion

		#region GetList

		/// <summary>
		/// Get all rows from "ItemTarifa" table into a ItemTarifaRow collection.
		/// </summary>
		/// <param name="collection">An IList instance to which ItemTarifaRow objects are to be added. </param>
		public static void GetList(System.Collections.IList collection) {
			string sqlCmd = "SELECT itemTarifaID, itemID, tarifaID, pvp FROM ItemTarifa";
			using (DbCommand dbCmd = DatabaseObj.Current.GetSqlStringCommand(sqlCmd)) {
				using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCmd)) {
					// Each row becomes a new object added to the end of the caller's list.
					// Existing entries stay, and an empty table adds nothing.
					while (dr.Read()) {
						ItemTarifaRow obj = new ItemTarifaRow();
						DalCompact.ItemTarifaRowDAL.Read(obj, dr);
						collection.Add(obj);
					}
				}
			}
		}

		#endregion

		#region Insert

		/// <summary>
		/// Insert a row into the ItemTarifa table.
		/// </summary>
		/// <param name="obj">The ItemTarifaRow object to insert.</param>
		public static void Insert(ItemTarifaRow obj) {
			#region SQL
			// COALESCE stores '0' for any value that arrives as NULL. itemTarifaID is left out so
			// the database assigns it.
			string sqlCmd = "INSERT INTO ItemTarifa (itemid, tarifaid, pvp) VALUES (COALESCE(@itemid, '0'), COALESCE(@tarifaid, '0'), COALESCE(@pvp, '0'))";
			using (DbCommand dbCmd = DatabaseObj.Current.GetSqlStringCommand(sqlCmd)) {
				DatabaseObj.Current.AddParameter(dbCmd, "@itemid", DbType.Int64, 0, ParameterDirection.Input, true, 19, 0, null, DataRowVersion.Current, obj.ItemID);
				DatabaseObj.Current.AddParameter(dbCmd, "@tarifaid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.TarifaID);
				// Currency with precision 19 and scale 4 carries the price to four decimal places, so
				// a price of 12.5 is sent as 12.5000.
				DatabaseObj.Current.AddParameter(dbCmd, "@pvp", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current, obj.Pvp);

				#endregion

				int result;
				// Both commands share the scope's connection, so @@IDENTITY is this insert's key.
				using (TransactionScope scope = new TransactionScope()) {
					result = DatabaseObj.Current.ExecuteNonQuery(dbCmd);

					// get back the primary key value
					result = Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(System.Data.CommandType.Text, "SELECT @@IDENTITY"));
					scope.Complete();
				}
				obj.ItemTarifaID = result;
			}
		}

		#endregion

		#region Update

		/// <summary>
		/// Update a row in the ItemTarifa table.
		/// </summary>
		/// <param name="obj">The ItemTarifaRow object to update.</param>
		public static void Update(ItemTarifaRow obj) {
			#region SQL
			string sqlCmd = "UPDATE ItemTarifa SET itemid = COALESCE(@itemid,'0'), tarifaid = COALESCE(@tarifaid,'0'), pvp = COALESCE(@pvp,'0') WHERE itemtarifaid = @itemtarifaid";
			using (DbCommand dbCmd = DatabaseObj.Current.GetSqlStringCommand(sqlCmd)) {
				// The key parameter goes only into the WHERE clause. The other three overwrite
				// every column of the matched row, so obj must carry all current values, not just
				// the changed ones.
				DatabaseObj.Current.AddParameter(dbCmd, "@itemtarifaid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.ItemTarifaID);
				DatabaseObj.Current.AddParameter(dbCmd, "@itemid", DbType.Int64, 0, ParameterDirection.Input, true, 19, 0, null, DataRowVersion.Current, obj.ItemID);
				DatabaseObj.Current.AddParameter(dbCmd, "@tarifaid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.TarifaID);
				DatabaseObj.Current.AddParameter(dbCmd, "@pvp", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current, obj.Pvp);

				#endregion

				// If no row is affected, for example because this price was deleted elsewhere,
				// DBConcurrencyException is thrown.
				if (DatabaseObj.Current.ExecuteNonQuery(dbCmd) != 1) {
					throw new DBConcurrencyException();
				}
			}
		}

		#endregion

		#region Delete

		/// <summary>
		/// Delete a row from the ItemTarifa table.
		/// </summary>
		/// <param name="objKey">The ItemTarifaRow key object to delete.</param>
		public static void Delete(ItemTarifaRowKey objKey) {
			string sqlCmd = "DELETE FROM ItemTarifa WHERE itemtarifaid = @itemtarifaid";
			using (DbCommand dbCmd = DatabaseObj.Current.GetSqlStringCommand(sqlCmd)) {
				DatabaseObj.Current.AddInParameter(dbCmd, "@itemtarifaid", DbType.Int32, objKey.ItemTarifaID);
				// Deleting a key that no longer exists affects 0 rows and throws
				// DBConcurrencyException.
				if (DatabaseObj.Current.ExecuteNonQuery(dbCmd) != 1) {
					throw new DBConcurrencyException();
				}
			}
		}

		#endregion

	}

}
#pragma warning restore 1591
