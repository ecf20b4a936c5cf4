/*
 * Maps the Presupuesto table, the quote headers, to PresupuestoRow objects through static SQL
 * commands run on the shared DatabaseObj.Current database. Get selects one row by key and hands
 * the positioned reader to Read, which copies columns by ordinal, so the SELECT column order and
 * Read's indices must stay in step. Insert writes every column except the key and then reads the
 * identity it generated back into the object. Update and Delete act on one row by key and raise
 * DBConcurrencyException unless exactly one row was affected. The class keeps no state; every call
 * builds and runs its own command.
 */
#pragma warning disable 1591

namespace ixsaNex.Pridabex.DalCompact
{
	using System;
	using System.Data;
	using System.Data.Common;
	using System.Transactions;
	using ixsaNex.Pridabex.Biz.Data;
	using ixsaNex.Pridabex.Data.Entities;
	

	internal class PresupuestoRowDAL
	{	
		/// <summary>
		/// Fills obj from the reader's current row, so the caller must already have advanced the
		/// reader, as Get does; ordinals 0 to 9 follow Get's SELECT list from presupuestoID to
		/// ticketID.
		/// </summary>
		public static void Read(PresupuestoRow obj, IDataRecord dr)
		{
				// These typed getters run without a null check, so the columns read this way are
				// expected never to hold NULL.
				obj.PresupuestoID = dr.GetInt32(0);
				obj.PresupuestoCode = dr.GetString(1);
				obj.ClienteID = dr.GetGuid(2);
				obj.EmpleadoID = dr.GetGuid(3);
				obj.Fecha = dr.GetDateTime(4);
				obj.ImporteImpuesto = dr.GetDecimal(5);
				obj.Total = dr.GetDecimal(6);
				// Only empleadoTicketID and ticketID are tested for NULL, and NULL becomes null on
				// the nullable properties.
				obj.EmpleadoTicketID = dr.IsDBNull ( 7 ) ? (System.Guid?) null : dr.GetGuid ( 7 );
				// descuentoGeneral is read as a double, while the money columns above are read as
				// decimal.
				obj.DescuentoGeneral = dr.GetDouble(8);
				obj.TicketID = dr.IsDBNull ( 9 ) ? (System.Int32?) null : dr.GetInt32 ( 9 );
		}

		/// <summary>
		/// Loads the header whose key is objKey.PresupuestoID into the caller's obj; when no row
		/// matches, ArgumentException is thrown and obj keeps its previous values.
		/// </summary>
		public static void Get(PresupuestoRowKey objKey, PresupuestoRow obj)
		{
			string sqlCommand = "SELECT presupuestoID, presupuestoCode, clienteID, empleadoID, fecha, importeImpuesto, total, empleadoTicketID, descuentoGeneral, ticketID FROM Presupuesto WHERE presupuestoID = @presupuestoID";
				using(DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlCommand))
			{		    	
			    	DatabaseObj.Current.AddInParameter(dbCommand, "@presupuestoid", DbType.Int32, objKey.PresupuestoID);
			    	
				using(IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCommand))			
				{
				// Only the first returned row is copied.
				if (dr.Read())
				{				
				PresupuestoRowDAL.Read(obj, dr);
				}
				else 
						throw new System.ArgumentException();
				}
			}				
		}
		
		/// <summary>
		/// Adds a new header; the key column is left out of the INSERT, so the database assigns it,
		/// and obj.PresupuestoID is set afterwards.
		/// </summary>
		public static void Insert(PresupuestoRow obj)
		{
			// COALESCE stores an empty code, or zero for tax and total, when the matching
			// parameter is NULL; for example, a null PresupuestoCode is saved as an empty string.
			string sqlCommand = "INSERT INTO Presupuesto (presupuestoCode, clienteID, empleadoID, fecha, importeImpuesto, total, empleadoTicketID, descuentoGeneral, ticketID) VALUES (COALESCE(@presupuestocode, ''), @clienteid, @empleadoid, @fecha, COALESCE(@importeimpuesto, '0'), COALESCE(@total, '0'), @empleadoticketid, @descuentogeneral, @ticketid)";

			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlCommand))
			{
			// The code parameter is declared with a length of 15.
			DatabaseObj.Current.AddParameter(dbCommand, "@presupuestocode", DbType.String, 15, System.Data.ParameterDirection.Input, true, (Byte)0, (Byte)0, null, DataRowVersion.Current, obj.PresupuestoCode);
			DatabaseObj.Current.AddParameter(dbCommand, "@clienteid", DbType.Guid, 0, System.Data.ParameterDirection.Input, true, (Byte)0, (Byte)0, null, DataRowVersion.Current, obj.ClienteID);
			DatabaseObj.Current.AddParameter(dbCommand, "@empleadoid", DbType.Guid, 0, System.Data.ParameterDirection.Input, true, (Byte)0, (Byte)0, null, DataRowVersion.Current, obj.EmpleadoID);
			DatabaseObj.Current.AddParameter(dbCommand, "@fecha", DbType.DateTime, 0, System.Data.ParameterDirection.Input, true, (Byte)0, (Byte)0, null, DataRowVersion.Current, obj.Fecha);
			// Currency with precision 19 and scale 4 carries four decimal places, as in 12.3456.
			DatabaseObj.Current.AddParameter(dbCommand, "@importeimpuesto", DbType.Currency, 0, System.Data.ParameterDirection.Input, true, (Byte)19, (Byte)4, null, DataRowVersion.Current, obj.ImporteImpuesto);
			DatabaseObj.Current.AddParameter(dbCommand, "@total", DbType.Currency, 0, System.Data.ParameterDirection.Input, true, (Byte)19, (Byte)4, null, DataRowVersion.Current, obj.Total);
			// A missing EmpleadoTicketID is sent as DBNull so the column stores NULL.
			DatabaseObj.Current.AddParameter(dbCommand, "@empleadoticketid", DbType.Guid, 0, System.Data.ParameterDirection.Input, true, (Byte)0, (Byte)0, null, DataRowVersion.Current, obj.EmpleadoTicketID.HasValue ? (object)obj.EmpleadoTicketID : System.DBNull.Value);
			DatabaseObj.Current.AddParameter(dbCommand, "@descuentogeneral", DbType.Double, 0, System.Data.ParameterDirection.Input, true, (Byte)38, (Byte)0, null, DataRowVersion.Current, obj.DescuentoGeneral);
			DatabaseObj.Current.AddParameter(dbCommand, "@ticketid", DbType.Int32, 0, System.Data.ParameterDirection.Input, true, (Byte)10, (Byte)0, null, DataRowVersion.Current, obj.TicketID);
			int result;
			// Both commands share the scope's connection, so @@IDENTITY is this insert's key.
			using (TransactionScope scope = new TransactionScope())
			{
				result = DatabaseObj.Current.ExecuteNonQuery(dbCommand);
				
				// Takes the identity this insert generated as the new row's key.
				result = Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(System.Data.CommandType.Text, "SELECT @@IDENTITY"));
				scope.Complete();
			}
			obj.PresupuestoID = result;
			}
		}
		
		/// <summary>
		/// Rewrites every column of the row with obj.PresupuestoID, including the code, the totals
		/// and the optional ticket links.
		/// </summary>
		public static void Update(PresupuestoRow obj)
		{
			string sqlCommand = "UPDATE Presupuesto SET presupuestocode = COALESCE(@presupuestocode,''), clienteid = @clienteid, empleadoid = @empleadoid, fecha = @fecha, importeimpuesto = COALESCE(@importeimpuesto,'0'), total = COALESCE(@total,'0'), empleadoticketid = @empleadoticketid, descuentoGeneral = @descuentogeneral, ticketID = @ticketid WHERE presupuestoid = @presupuestoid";
			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlCommand))
			{
			// Only this key parameter selects the row; the rest supply the new values.
			DatabaseObj.Current.AddParameter(dbCommand, "@presupuestoid", DbType.Int32, 0, System.Data.ParameterDirection.Input, true, (Byte)10, (Byte)0, null, DataRowVersion.Current, obj.PresupuestoID);
			DatabaseObj.Current.AddParameter(dbCommand, "@presupuestocode", DbType.String, 15, System.Data.ParameterDirection.Input, true, (Byte)0, (Byte)0, null, DataRowVersion.Current, obj.PresupuestoCode);
			DatabaseObj.Current.AddParameter(dbCommand, "@clienteid", DbType.Guid, 0, System.Data.ParameterDirection.Input, true, (Byte)0, (Byte)0, null, DataRowVersion.Current, obj.ClienteID);
			DatabaseObj.Current.AddParameter(dbCommand, "@empleadoid", DbType.Guid, 0, System.Data.ParameterDirection.Input, true, (Byte)0, (Byte)0, null, DataRowVersion.Current, obj.EmpleadoID);
			DatabaseObj.Current.AddParameter(dbCommand, "@fecha", DbType.DateTime, 0, System.Data.ParameterDirection.Input, true, (Byte)0, (Byte)0, null, DataRowVersion.Current, obj.Fecha);
			DatabaseObj.Current.AddParameter(dbCommand, "@importeimpuesto", DbType.Currency, 0, System.Data.ParameterDirection.Input, true, (Byte)19, (Byte)4, null, DataRowVersion.Current, obj.ImporteImpuesto);
			DatabaseObj.Current.AddParameter(dbCommand, "@total", DbType.Currency, 0, System.Data.ParameterDirection.Input, true, (Byte)19, (Byte)4, null, DataRowVersion.Current, obj.Total);
			DatabaseObj.Current.AddParameter(dbCommand, "@empleadoticketid", DbType.Guid, 0, System.Data.ParameterDirection.Input, true, (Byte)0, (Byte)0, null, DataRowVersion.Current, obj.EmpleadoTicketID.HasValue ? (object)obj.EmpleadoTicketID : System.DBNull.Value);
			DatabaseObj.Current.AddParameter(dbCommand, "@descuentogeneral", DbType.Double, 0, System.Data.ParameterDirection.Input, true, (Byte)38, (Byte)0, null, DataRowVersion.Current, obj.DescuentoGeneral);
			DatabaseObj.Current.AddParameter(dbCommand, "@ticketid", DbType.Int32, 0, System.Data.ParameterDirection.Input, true, (Byte)10, (Byte)0, null, DataRowVersion.Current, obj.TicketID);
				// An affected count of 0 means no row had this key, for example because it was
				// deleted after being read.
				if (DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1)
			{
					throw new DBConcurrencyException();
			}
			}			
		}
		
		/// <summary>
		/// Removes the header with the given key and raises DBConcurrencyException when no row had
		/// that key.
		/// </summary>
		public static void Delete(PresupuestoRowKey objKey)
		{
			string sqlCommand = "DELETE FROM Presupuesto WHERE presupuestoid = @presupuestoid";
			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlCommand))
			{
			    DatabaseObj.Current.AddInParameter(dbCommand, "@presupuestoid", DbType.Int32, objKey.PresupuestoID);
			if (DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1)
			{
				throw new DBConcurrencyException(); 
			}	
			}
		}	
		
	} // End of DAL Class
	

} // end of namespace
	
#pragma warning restore 1591
