/*
 * Loads, lists, inserts, updates and deletes till-session history rows in the CajaHistorico table
 * through the shared DatabaseObj.Current database object. Every query lists the fifteen columns in
 * one fixed order, and Read copies them into a CajaHistoricoRow by position, so Get and GetList
 * depend on that order. Insert and Update turn C# nulls into DBNull before sending them. Insert
 * then fetches the new key and stores it on the row object, so later Update or Delete calls can
 * use that object. Update and Delete expect exactly one affected row and otherwise throw
 * DBConcurrencyException.
 */
#pragma warning disable 1591

namespace ixsaNex.Pridabex.DalCompact
{
	using System;
	using System.Data;
	using System.Data.Common;
	using System.Collections;
	using System.Transactions;
	using ixsaNex.Pridabex.Biz;
	using ixsaNex.Pridabex.Biz.Data;
	using ixsaNex.Pridabex.Data.Entities;

	/// <summary>
	/// Implements the methods necessary to perform simple CRUD operations on a CajaHistorico.
	/// </summary>
	internal class CajaHistoricoRowDAL
	{

		#region Read methods

		///<summary>
		/// Read an IDataReader into an existing instance of the <see cref="CajaHistoricoRow"/> class.
		///</summary>
		///<param name="obj">An existing instance of the <see cref="CajaHistoricoRow"/> class to read the values into.</param>
		///<param name="dr">An IDataReader containing the values to be read into the <see cref="CajaHistoricoRow"/>.</param>
		public static void Read(CajaHistoricoRow obj, IDataRecord dr)
		{
			// Columns are read by ordinal, not by name, so positions 0 to 14 must match the column
			// order in the SELECT statements of Get and GetList; inserting a column in the middle
			// of either list shifts every later field. The first five columns are read without a
			// DBNull check, so a NULL in any of them makes the typed getter throw instead of
			// producing a value.
			obj.CajaHistoricoID = dr.GetInt32(0);
			obj.CajaID = dr.GetInt32(1);
			obj.EmpleadoInicioID = dr.GetGuid(2);
			obj.FechaInicio = dr.GetDateTime(3);
			obj.FondoCajaInicio = dr.GetDecimal(4);

			// From ordinal 5 onward every column may be NULL in the table. Each DBNull maps to a
			// null property value rather than to a default such as DateTime.MinValue or 0, so
			// callers can tell "not set" from zero.
			if ( !dr.IsDBNull(5) )
			{
				obj.FechaCierre = dr.GetDateTime(5);
			}
			else
			{
				obj.FechaCierre = null;
			}

			if ( !dr.IsDBNull(6) )
			{
				obj.EmpleadoCierreID = dr.GetGuid(6);
			}
			else
			{
				obj.EmpleadoCierreID = null;
			}

			if ( !dr.IsDBNull(7) )
			{
				obj.TotalVentas = dr.GetDecimal(7);
			}
			else
			{
				obj.TotalVentas = null;
			}

			if ( !dr.IsDBNull(8) )
			{
				obj.TotalTarjeta = dr.GetDecimal(8);
			}
			else
			{
				obj.TotalTarjeta = null;
			}

			if ( !dr.IsDBNull(9) )
			{
				obj.TotalEfectivo = dr.GetDecimal(9);
			}
			else
			{
				obj.TotalEfectivo = null;
			}

			if ( !dr.IsDBNull(10) )
			{
				obj.TotalSaldos = dr.GetDecimal(10);
			}
			else
			{
				obj.TotalSaldos = null;
			}

			if ( !dr.IsDBNull(11) )
			{
				obj.TotalCaja = dr.GetDecimal(11);
			}
			else
			{
				obj.TotalCaja = null;
			}

			if ( !dr.IsDBNull(12) )
			{
				obj.FondoCajaCierre = dr.GetDecimal(12);
			}
			else
			{
				obj.FondoCajaCierre = null;
			}

			if ( !dr.IsDBNull(13) )
			{
				obj.TotalInvitaciones = dr.GetDecimal(13);
			}
			else
			{
				obj.TotalInvitaciones = null;
			}

			if ( !dr.IsDBNull(14) )
			{
				obj.TotalPuntos = dr.GetDecimal(14);
			}
			else
			{
				obj.TotalPuntos = null;
			}

		}

		#endregion

		#region Select

		/// <summary>
		/// Get an instance of the <see cref="CajaHistoricoRow"/> class based on its primary key.
		/// </summary>
		/// <param name="objKey">A <see cref="CajaHistoricoRowKey"/> class representing the primary key of a CajaHistorico.</param>
		/// <param name="obj">A <see cref="CajaHistoricoRow"/> instance that will be loaded with data from the database.</param>
		/// <exception cref="System.ArgumentException">Thrown when a CajaHistorico with the specified primary key does not exist.</exception>
		public static void Get(CajaHistoricoRowKey objKey, CajaHistoricoRow obj)
		{
			// The select list must keep the ordinals that Read expects. The filter is on the
			// primary key, so at most one row can match.
			string SQL = 
				 "SELECT cajaHistoricoID, cajaID, empleadoInicioID, fechaInicio, fondoCajaInicio, fechaCierre, empleadoCierreID, totalVentas, totalTarjeta, totalEfectivo, totalSaldos, totalCaja, fondoCajaCierre, totalInvitaciones, totalPuntos "
				 + "FROM CajaHistorico "
				 + "WHERE "
				 + "cajaHistoricoID = @cajaHistoricoID";

			// create objects required to retrieve data
			using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(SQL))
			{
				DatabaseObj.Current.AddInParameter(cmd, "@cajahistoricoid", DbType.Int32, objKey.CajaHistoricoID);
				using (IDataReader dr = DatabaseObj.Current.ExecuteReader(cmd))
				{
					// Only the first row is read. If no row has this key, ArgumentException is
					// thrown and obj is left exactly as the caller passed it.
					if (dr.Read())
					{
						// load values
						Read(obj, dr);
					}
					else
					{
						throw new ArgumentException();
					}
				}
			}
		}

		#endregion

		#region GetList Methods
		/// <summary>
		/// Gets all rows from the CajaHistorico table.
		/// </summary>
		/// <param name="collection">A IList class to hold returned {CajaHistoricoRow} instances.</param>
		public static void GetList(IList collection)
		{
			// Without ORDER BY, rows come back in whatever order the engine returns them. Callers
			// that need a set order must sort the result themselves.
			string SQL =
				 "SELECT cajaHistoricoID, cajaID, empleadoInicioID, fechaInicio, fondoCajaInicio, fechaCierre, empleadoCierreID, totalVentas, totalTarjeta, totalEfectivo, totalSaldos, totalCaja, fondoCajaCierre, totalInvitaciones, totalPuntos "
				 + "FROM CajaHistorico";

			using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(SQL))
			{
				using (IDataReader dr = DatabaseObj.Current.ExecuteReader(cmd))
				{
					// Each row becomes a new CajaHistoricoRow that is appended to the caller's
					// list. The list is never cleared first, so calling this twice on one list
					// holds every row twice. An empty table adds nothing.
					while (dr.Read())
					{
						var tmp = new CajaHistoricoRow();
						Read(tmp, dr);
						collection.Add(tmp);
					}
				}
			}
		}
		#endregion

		#region Insert methods

		/// <summary>
		/// Updates the database with the new CajaHistoricoRow object.
		/// </summary>
		/// <param name="obj">An instance of the <see cref="CajaHistoricoRow"/> class to insert.</param>
		/// <remarks>
		/// This method will set the primary key of the inserted <see cref="CajaHistoricoRow"/>, so
		/// the new instance should not be discarded if the key is not otherwise known.
		/// </remarks>
		public static void Insert(CajaHistoricoRow obj)
		{
			// cajaHistoricoID is left out of the column list because the database generates it.
			// COALESCE replaces a value only when its parameter arrives as NULL; otherwise the
			// bound value is stored as it is.
			const string SQL =
				@"INSERT INTO CajaHistorico (cajaid, empleadoinicioid, fechainicio, fondocajainicio, fechacierre, empleadocierreid, totalventas, totaltarjeta, totalefectivo, totalsaldos, totalcaja, fondocajacierre, totalinvitaciones, totalpuntos) " +
				"VALUES (COALESCE(@cajaid, '0'), COALESCE(@empleadoinicioid, ''), COALESCE(@fechainicio, ''), COALESCE(@fondocajainicio, '0'), @fechacierre, @empleadocierreid, @totalventas, @totaltarjeta, @totalefectivo, @totalsaldos, @totalcaja, @fondocajacierre, @totalinvitaciones, @totalpuntos)";

			using (var cmd = DatabaseObj.Current.GetSqlStringCommand(SQL))
			{
				// The positional arguments are: size 0, Input direction, nullable true, then precision
				// and scale (10,0 for Int32), no source column, and the Current row version. Only the
				// last argument, the value, differs in meaning from one parameter to the next.
				DatabaseObj.Current.AddParameter(cmd, "@cajaid", DbType.Int32, 0, System.Data.ParameterDirection.Input, true, ((System.Byte)(10)), ((System.Byte)(0)), null, System.Data.DataRowVersion.Current, obj.CajaID);
				DatabaseObj.Current.AddParameter(cmd, "@empleadoinicioid", DbType.Guid, 0, System.Data.ParameterDirection.Input, true, ((System.Byte)(0)), ((System.Byte)(0)), null, System.Data.DataRowVersion.Current, obj.EmpleadoInicioID);
				DatabaseObj.Current.AddParameter(cmd, "@fechainicio", DbType.DateTime, 0, System.Data.ParameterDirection.Input, true, ((System.Byte)(0)), ((System.Byte)(0)), null, System.Data.DataRowVersion.Current, obj.FechaInicio);
				// Money values are bound as Currency with precision 19 and scale 4, so four decimal
				// places survive. For example, 12.5 is sent as 12.5000.
				DatabaseObj.Current.AddParameter(cmd, "@fondocajainicio", DbType.Currency, 0, System.Data.ParameterDirection.Input, true, ((System.Byte)(19)), ((System.Byte)(4)), null, System.Data.DataRowVersion.Current, obj.FondoCajaInicio);
				// ADO.NET sends SQL NULL only for DBNull.Value, so each nullable property is converted
				// first. A null FechaCierre becomes DBNull, and a value is boxed as object so both
				// branches of the conditional have one type.
				DatabaseObj.Current.AddParameter(cmd, "@fechacierre", DbType.DateTime, 0, System.Data.ParameterDirection.Input, true, ((System.Byte)(0)), ((System.Byte)(0)), null, System.Data.DataRowVersion.Current, obj.FechaCierre == null ? System.DBNull.Value : (Object)obj.FechaCierre);
				DatabaseObj.Current.AddParameter(cmd, "@empleadocierreid", DbType.Guid, 0, System.Data.ParameterDirection.Input, true, ((System.Byte)(0)), ((System.Byte)(0)), null, System.Data.DataRowVersion.Current, obj.EmpleadoCierreID == null ? System.DBNull.Value : (Object)obj.EmpleadoCierreID);
				DatabaseObj.Current.AddParameter(cmd, "@totalventas", DbType.Currency, 0, System.Data.ParameterDirection.Input, true, ((System.Byte)(19)), ((System.Byte)(4)), null, System.Data.DataRowVersion.Current, obj.TotalVentas == null ? System.DBNull.Value : (Object)obj.TotalVentas);
				DatabaseObj.Current.AddParameter(cmd, "@totaltarjeta", DbType.Currency, 0, System.Data.ParameterDirection.Input, true, ((System.Byte)(19)), ((System.Byte)(4)), null, System.Data.DataRowVersion.Current, obj.TotalTarjeta == null ? System.DBNull.Value : (Object)obj.TotalTarjeta);
				DatabaseObj.Current.AddParameter(cmd, "@totalefectivo", DbType.Currency, 0, System.Data.ParameterDirection.Input, true, ((System.Byte)(19)), ((System.Byte)(4)), null, System.Data.DataRowVersion.Current, obj.TotalEfectivo == null ? System.DBNull.Value : (Object)obj.TotalEfectivo);
				DatabaseObj.Current.AddParameter(cmd, "@totalsaldos", DbType.Currency, 0, System.Data.ParameterDirection.Input, true, ((System.Byte)(19)), ((System.Byte)(4)), null, System.Data.DataRowVersion.Current, obj.TotalSaldos == null ? System.DBNull.Value : (Object)obj.TotalSaldos);
				DatabaseObj.Current.AddParameter(cmd, "@totalcaja", DbType.Currency, 0, System.Data.ParameterDirection.Input, true, ((System.Byte)(19)), ((System.Byte)(4)), null, System.Data.DataRowVersion.Current, obj.TotalCaja == null ? System.DBNull.Value : (Object)obj.TotalCaja);
				DatabaseObj.Current.AddParameter(cmd, "@fondocajacierre", DbType.Currency, 0, System.Data.ParameterDirection.Input, true, ((System.Byte)(19)), ((System.Byte)(4)), null, System.Data.DataRowVersion.Current, obj.FondoCajaCierre == null ? System.DBNull.Value : (Object)obj.FondoCajaCierre);
				DatabaseObj.Current.AddParameter(cmd, "@totalinvitaciones", DbType.Currency, 0, System.Data.ParameterDirection.Input, true, ((System.Byte)(19)), ((System.Byte)(4)), null, System.Data.DataRowVersion.Current, obj.TotalInvitaciones == null ? System.DBNull.Value : (Object)obj.TotalInvitaciones);
				DatabaseObj.Current.AddParameter(cmd, "@totalpuntos", DbType.Currency, 0, System.Data.ParameterDirection.Input, true, ((System.Byte)(19)), ((System.Byte)(4)), null, System.Data.DataRowVersion.Current, obj.TotalPuntos == null ? System.DBNull.Value : (Object)obj.TotalPuntos);

				int result;
				// Both commands share the scope's connection, so @@IDENTITY is this insert's key.
				using (TransactionScope scope = new TransactionScope())
				{
					result = DatabaseObj.Current.ExecuteNonQuery(cmd);
					// The new key is read back as the identity this insert generated. This query
					// runs right after the insert, and the conversion to int throws if it is NULL.
					result = Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(CommandType.Text, @"SELECT @@IDENTITY"));
					scope.Complete();
				}
				// Writing the key onto the same object lets the caller pass it straight to Update, or
				// build a key for Get or Delete, without reloading it.
				obj.CajaHistoricoID = result;
			}
		}

		#endregion

		#region Update methods
		/// <summary>
		/// Updates the database with the updated CajaHistoricoRow object.
		/// </summary>
		/// <param name="obj">An instance of the <see cref="CajaHistoricoRow"/> class to update.</param>
		/// <exception cref="DBConcurrencyException">Thrown when the row doesn't exist or the data has changed since retrieval.</exception>
		public static void Update(CajaHistoricoRow obj)
		{
			// Every column except the key is overwritten from obj, so an object that was only
			// partly loaded would clear or reset the fields it lacks. The WHERE clause matches
			// only on the primary key.
			const string SQL =
				@"UPDATE CajaHistorico SET " +
				"cajaid = COALESCE(@cajaid,'0'), " +
				"empleadoinicioid = COALESCE(@empleadoinicioid,'0'), " +
				"fechainicio = COALESCE(@fechainicio,''), " +
				"fondocajainicio = COALESCE(@fondocajainicio,''), " +
				"fechacierre = @fechacierre, " +
				"empleadocierreid = @empleadocierreid, " +
				"totalventas = @totalventas, " +
				"totaltarjeta = @totaltarjeta, " +
				"totalefectivo = @totalefectivo, " +
				"totalsaldos = @totalsaldos, " +
				"totalcaja = @totalcaja, " +
				"fondocajacierre = @fondocajacierre, " +
				"totalinvitaciones = @totalinvitaciones, " +
				"totalpuntos = @totalpuntos " +
				"WHERE cajahistoricoid = @cajahistoricoid";

			using (var cmd = DatabaseObj.Current.GetSqlStringCommand(SQL))
			{
				// This parameter feeds only the WHERE clause. CajaHistoricoID itself is never
				// changed by an update.
				DatabaseObj.Current.AddParameter(cmd, "@cajahistoricoid", DbType.Int32, 0, System.Data.ParameterDirection.Input, true, ((System.Byte)(10)), ((System.Byte)(0)), null, System.Data.DataRowVersion.Current, obj.CajaHistoricoID);
				DatabaseObj.Current.AddParameter(cmd, "@cajaid", DbType.Int32, 0, System.Data.ParameterDirection.Input, true, ((System.Byte)(10)), ((System.Byte)(0)), null, System.Data.DataRowVersion.Current, obj.CajaID);
				DatabaseObj.Current.AddParameter(cmd, "@empleadoinicioid", DbType.Guid, 0, System.Data.ParameterDirection.Input, true, ((System.Byte)(0)), ((System.Byte)(0)), null, System.Data.DataRowVersion.Current, obj.EmpleadoInicioID);
				DatabaseObj.Current.AddParameter(cmd, "@fechainicio", DbType.DateTime, 0, System.Data.ParameterDirection.Input, true, ((System.Byte)(0)), ((System.Byte)(0)), null, System.Data.DataRowVersion.Current, obj.FechaInicio);
				DatabaseObj.Current.AddParameter(cmd, "@fondocajainicio", DbType.Currency, 0, System.Data.ParameterDirection.Input, true, ((System.Byte)(19)), ((System.Byte)(4)), null, System.Data.DataRowVersion.Current, obj.FondoCajaInicio);
				DatabaseObj.Current.AddParameter(cmd, "@fechacierre", DbType.DateTime, 0, System.Data.ParameterDirection.Input, true, ((System.Byte)(0)), ((System.Byte)(0)), null, System.Data.DataRowVersion.Current, obj.FechaCierre == null ? System.DBNull.Value : (Object)obj.FechaCierre);
				DatabaseObj.Current.AddParameter(cmd, "@empleadocierreid", DbType.Guid, 0, System.Data.ParameterDirection.Input, true, ((System.Byte)(0)), ((System.Byte)(0)), null, System.Data.DataRowVersion.Current, obj.EmpleadoCierreID == null ? System.DBNull.Value : (Object)obj.EmpleadoCierreID);
				DatabaseObj.Current.AddParameter(cmd, "@totalventas", DbType.Currency, 0, System.Data.ParameterDirection.Input, true, ((System.Byte)(19)), ((System.Byte)(4)), null, System.Data.DataRowVersion.Current, obj.TotalVentas == null ? System.DBNull.Value : (Object)obj.TotalVentas);
				DatabaseObj.Current.AddParameter(cmd, "@totaltarjeta", DbType.Currency, 0, System.Data.ParameterDirection.Input, true, ((System.Byte)(19)), ((System.Byte)(4)), null, System.Data.DataRowVersion.Current, obj.TotalTarjeta == null ? System.DBNull.Value : (Object)obj.TotalTarjeta);
				DatabaseObj.Current.AddParameter(cmd, "@totalefectivo", DbType.Currency, 0, System.Data.ParameterDirection.Input, true, ((System.Byte)(19)), ((System.Byte)(4)), null, System.Data.DataRowVersion.Current, obj.TotalEfectivo == null ? System.DBNull.Value : (Object)obj.TotalEfectivo);
				DatabaseObj.Current.AddParameter(cmd, "@totalsaldos", DbType.Currency, 0, System.Data.ParameterDirection.Input, true, ((System.Byte)(19)), ((System.Byte)(4)), null, System.Data.DataRowVersion.Current, obj.TotalSaldos == null ? System.DBNull.Value : (Object)obj.TotalSaldos);
				DatabaseObj.Current.AddParameter(cmd, "@totalcaja", DbType.Currency, 0, System.Data.ParameterDirection.Input, true, ((System.Byte)(19)), ((System.Byte)(4)), null, System.Data.DataRowVersion.Current, obj.TotalCaja == null ? System.DBNull.Value : (Object)obj.TotalCaja);
				DatabaseObj.Current.AddParameter(cmd, "@fondocajacierre", DbType.Currency, 0, System.Data.ParameterDirection.Input, true, ((System.Byte)(19)), ((System.Byte)(4)), null, System.Data.DataRowVersion.Current, obj.FondoCajaCierre == null ? System.DBNull.Value : (Object)obj.FondoCajaCierre);
				DatabaseObj.Current.AddParameter(cmd, "@totalinvitaciones", DbType.Currency, 0, System.Data.ParameterDirection.Input, true, ((System.Byte)(19)), ((System.Byte)(4)), null, System.Data.DataRowVersion.Current, obj.TotalInvitaciones == null ? System.DBNull.Value : (Object)obj.TotalInvitaciones);
				DatabaseObj.Current.AddParameter(cmd, "@totalpuntos", DbType.Currency, 0, System.Data.ParameterDirection.Input, true, ((System.Byte)(19)), ((System.Byte)(4)), null, System.Data.DataRowVersion.Current, obj.TotalPuntos == null ? System.DBNull.Value : (Object)obj.TotalPuntos);
				// A count of 0 means no row has this key, and a count other than 1 throws as well.
				// Either way the caller gets DBConcurrencyException rather than silent success.
				if (DatabaseObj.Current.ExecuteNonQuery(cmd) != 1)
				{
					throw new DBConcurrencyException();
				}
			}
		}
		#endregion

		#region Delete methods
		/// <summary>
		/// Deletes a CajaHistoricoRow from the database.
		/// </summary>
		/// <param name="objKey">A <see cref="CajaHistoricoRowKey"/> class representing the primary key of a CajaHistorico.</param>
		/// <exception cref="DBConcurrencyException">Thrown when the row doesn't exist or the data has changed since retrieval.</exception>
		public static void Delete(CajaHistoricoRowKey objKey)
		{
			// The row is removed by primary key alone, with no check of its other column values.
			const string SQL =
				@"DELETE FROM CajaHistorico WHERE cajahistoricoid = @cajahistoricoid";

			using (var cmd = DatabaseObj.Current.GetSqlStringCommand(SQL))
			{
				DatabaseObj.Current.AddInParameter(cmd, "@cajahistoricoid", DbType.Int32, objKey.CajaHistoricoID);
				// Deleting a key that is already gone affects 0 rows and throws
				// DBConcurrencyException, so deleting the same key twice fails the second time.
				if (DatabaseObj.Current.ExecuteNonQuery(cmd) != 1)
				{
					throw new DBConcurrencyException();
				}
			}
		}
		#endregion

	}
}

#pragma warning restore 1591
