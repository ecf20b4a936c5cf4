/*
 * Moves sales tickets between TicketRow objects and the Ticket table through the shared
 * DatabaseObj.Current database object. Get and GetList run a SELECT whose column order matches the
 * ordinal positions that Read expects, and Read fills a TicketRow from each record. Insert and
 * Update bind every TicketRow property as a named parameter. Insert then reads back the identity
 * it generated. Update and Delete treat any row count other than one as a concurrency failure.
 */
using System;
using System.Data;
using System.Data.Common; 
using System.Transactions;
using ixsaNex.Pridabex.Data.Entities; 
using ixsaNex.Pridabex.Biz.Data;


namespace ixsaNex.Pridabex.DalCompact 
{ 
 
 
	/// <summary>
	/// Static helpers with no state of their own. Every call goes through DatabaseObj.Current, so
	/// that object must be set up before any of these methods run.
	/// </summary>
	internal class TicketRowDAL 
	{ 
    	/// <summary>
    	/// Reads columns by position, not by name, so any SELECT that feeds this method must list
    	/// its seventeen columns in exactly this order. Only ordinals 11, 12 and 16 are checked for
    	/// DBNull, and the other columns must hold values.
    	/// </summary>
    	public static void Read(TicketRow obj, IDataRecord dr)
		{   
			obj.TicketID = dr.GetInt32(0);
			obj.CajaID = dr.GetInt32(1);
			obj.ClienteID = dr.GetGuid(2);
			obj.EmpleadoID = dr.GetGuid(3);
			obj.FechaHora = dr.GetDateTime(4);
			obj.ImporteImpuesto = dr.GetDecimal(5);
			obj.Total = dr.GetDecimal(6);
			obj.Cerrado = dr.GetBoolean(7);
			obj.Cancelado = dr.GetBoolean(8);
			obj.TicketCode = dr.GetString(9);
			obj.FechaHoraCreacion = dr.GetDateTime(10);
			// The three nullable columns become null on the entity instead of a default Guid or 0,
			// so callers can tell "not set" apart from a real value.
			obj.EmpleadoCierreID = dr.IsDBNull(11) ? null : (Guid?)dr.GetGuid(11);
			obj.TicketOriginalID = dr.IsDBNull(12) ? null : (int?)dr.GetInt32(12);
			obj.Invitacion = dr.GetDecimal(13);
			obj.PagoPorPuntos = dr.GetDecimal(14);
			obj.DescuentoGeneral = dr.GetDouble(15);
			obj.FacturaID = dr.IsDBNull(16) ? null : (int?)dr.GetInt32(16);
		} 
		
		
        /// <summary>
        /// Fills the caller's existing obj instead of returning a new one. When no row matches the
        /// key it throws ArgumentException, so a missing ticket is never handed back as an empty
        /// object.
        /// </summary>
        public static void Get(TicketRowKey objKey, TicketRow obj)
		{ 
			string strSql = "SELECT ticketID, cajaID, clienteID, empleadoID, fechaHora, importeImpuesto, total, cerrado, cancelado, ticketCode, fechaHoraCreacion, empleadoCierreID, ticketoriginalID, invitacion, pagoPorPuntos, descuentoGeneral, facturaID FROM Ticket WHERE ticketID = @ticketID"; 
		 
			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(strSql))
			{
				DatabaseObj.Current.AddInParameter(dbCommand, "@ticketid", DbType.Int32, objKey.TicketID);

				using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCommand))
				{
					// ticketID is the lookup key, so at most the first row is read into obj.
					if (dr.Read()) { Read(obj, dr); }
					else throw new ArgumentException(); 
				} 
			}
		} 
		

        /// <summary>
        /// Appends to the caller's list without clearing it first. An empty Ticket table leaves the
        /// list unchanged, and repeated calls add the same tickets again.
        /// </summary>
        public static void GetList(System.Collections.IList collection)
        { 
			string strSql = "SELECT ticketID, cajaID, clienteID, empleadoID, fechaHora, importeImpuesto, total, cerrado, cancelado, ticketCode, fechaHoraCreacion, empleadoCierreID, ticketoriginalID, invitacion, pagoPorPuntos, descuentoGeneral, facturaID FROM Ticket"; 
		 
			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(strSql))
			using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCommand))
			{
			    while (dr.Read())  
			    {  
			        // A fresh TicketRow is needed for each row because Read overwrites every field
			        // it sets, and reusing one object would make every list entry the same
			        // instance.
			        TicketRow tmp = new TicketRow(); 
			        Read(tmp,dr);
    				collection.Add(tmp); 
    			} 
			} 
		} 
		

        /// <summary>
        /// On return obj.TicketID holds the number the method reads back after the insert. Any
        /// value it held before the call is not sent, because ticketID is not in the column list.
        /// </summary>
        public static void Insert(TicketRow obj)
		{ 
			// Each COALESCE supplies a fallback only when its parameter arrives as NULL. The last
			// six columns have no fallback, so a null there is stored as NULL.
			string strSql = @"INSERT INTO Ticket 
                (cajaid, clienteid, empleadoid, fechahora, importeimpuesto, total, cerrado, cancelado, ticketcode, fechahoracreacion, empleadocierreid, ticketoriginalID, invitacion, pagoPorPuntos, descuentoGeneral, facturaID) 
			VALUES (COALESCE(@cajaid, '0'), COALESCE(@clienteid, ''), COALESCE(@empleadoid, ''), COALESCE(@fechahora, ''), COALESCE(@importeimpuesto, '0'), COALESCE(@total, '0'), COALESCE(@cerrado, ''), COALESCE(@cancelado, ''), COALESCE(@ticketcode, ''), COALESCE(@fechahoracreacion, ''), @empleadocierreid, @ticketoriginalID, @invitacion, @pagoporpuntos, @descuentogeneral, @facturaid)"; 
		 
			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(strSql))
			{
			
				// These Enterprise Library arguments are, in order: size, direction, nullable,
				// precision, scale, source column, row version and value. For example, Currency
				// parameters use precision 19 and scale 4, and ticketcode has size 15.
				DatabaseObj.Current.AddParameter(dbCommand, "@cajaid", DbType.Int32, 0, ParameterDirection.Input, true, ((System.Byte)(10)), ((System.Byte)(0)), null, DataRowVersion.Current, obj.CajaID);
				DatabaseObj.Current.AddParameter(dbCommand, "@clienteid", DbType.Guid, 0, ParameterDirection.Input, true, ((System.Byte)(0)), ((System.Byte)(0)), null, DataRowVersion.Current, obj.ClienteID);
				DatabaseObj.Current.AddParameter(dbCommand, "@empleadoid", DbType.Guid, 0, ParameterDirection.Input, true, ((System.Byte)(0)), ((System.Byte)(0)), null, DataRowVersion.Current, obj.EmpleadoID);
				DatabaseObj.Current.AddParameter(dbCommand, "@fechahora", DbType.DateTime, 0, ParameterDirection.Input, true, ((System.Byte)(0)), ((System.Byte)(0)), null, DataRowVersion.Current, obj.FechaHora);
				DatabaseObj.Current.AddParameter(dbCommand, "@importeimpuesto", DbType.Currency, 0, ParameterDirection.Input, true, (System.Byte)19, (System.Byte)4, null, DataRowVersion.Current, obj.ImporteImpuesto);
				DatabaseObj.Current.AddParameter(dbCommand, "@total", DbType.Currency, 0, ParameterDirection.Input, true, (System.Byte)19, (System.Byte)4, null, DataRowVersion.Current, obj.Total);
				DatabaseObj.Current.AddParameter(dbCommand, "@cerrado", DbType.Boolean, 0, ParameterDirection.Input, true, ((System.Byte)(0)), ((System.Byte)(0)), null, DataRowVersion.Current, obj.Cerrado);
				DatabaseObj.Current.AddParameter(dbCommand, "@cancelado", DbType.Boolean, 0, ParameterDirection.Input, true, ((System.Byte)(0)), ((System.Byte)(0)), null, DataRowVersion.Current, obj.Cancelado);
				DatabaseObj.Current.AddParameter(dbCommand, "@ticketcode", DbType.String, 15, ParameterDirection.Input, true, ((System.Byte)(0)), ((System.Byte)(0)), null, DataRowVersion.Current, obj.TicketCode);
				DatabaseObj.Current.AddParameter(dbCommand, "@fechahoracreacion", DbType.DateTime, 0, ParameterDirection.Input, true, ((System.Byte)(0)), ((System.Byte)(0)), null, DataRowVersion.Current, obj.FechaHoraCreacion);
				// A null EmpleadoCierreID is turned into DBNull.Value here so the provider receives an
				// explicit database null.
				DatabaseObj.Current.AddParameter(dbCommand, "@empleadocierreid", DbType.Guid, 0, ParameterDirection.Input, true, ((System.Byte)(0)), ((System.Byte)(0)), null, DataRowVersion.Current, (object)obj.EmpleadoCierreID ?? DBNull.Value );
				DatabaseObj.Current.AddParameter(dbCommand, "@ticketoriginalID", DbType.Int32, 0, ParameterDirection.Input, true, ((System.Byte)(10)), ((System.Byte)(0)), null, DataRowVersion.Current, obj.TicketOriginalID);
				DatabaseObj.Current.AddParameter(dbCommand, "@invitacion", DbType.Currency, 0, ParameterDirection.Input, true, (System.Byte)19, (System.Byte)4, null, DataRowVersion.Current, obj.Invitacion);
				DatabaseObj.Current.AddParameter(dbCommand, "@pagoporpuntos", DbType.Currency, 0, ParameterDirection.Input, true, (System.Byte)19, (System.Byte)4, null, DataRowVersion.Current, obj.PagoPorPuntos);
				DatabaseObj.Current.AddParameter(dbCommand, "@descuentogeneral", DbType.Double, 0, ParameterDirection.Input, true, ((System.Byte)(38)), ((System.Byte)(0)), null, DataRowVersion.Current, obj.DescuentoGeneral);
				DatabaseObj.Current.AddParameter(dbCommand, "@facturaid", DbType.Int32, 0, ParameterDirection.Input, true, ((System.Byte)(10)), ((System.Byte)(0)), null, DataRowVersion.Current, obj.FacturaID);
				int intResult;
				// Both commands share the scope's connection, so @@IDENTITY is this insert's key.
				using (TransactionScope scope = new TransactionScope())
				{
					intResult = DatabaseObj.Current.ExecuteNonQuery(dbCommand);
			
					// Get incremental value
					intResult = Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(
					    CommandType.Text, "SELECT @@IDENTITY"));
					scope.Complete();
				}
				obj.TicketID = intResult;
			}
		} 
		

        /// <summary>
        /// Overwrites every column of the row whose ticketid equals obj.TicketID. The key itself is
        /// never changed.
        /// </summary>
        public static void Update(TicketRow obj)
		{ 
			// The COALESCE fallbacks here are not all the same as in Insert, for example clienteid
			// falls back to '0' here and to '' there, so a null sent through each path does not
			// end up with the same value.
			string strSql = @"UPDATE Ticket 
                SET cajaid = COALESCE(@cajaid,'0'), clienteid = COALESCE(@clienteid,'0'), empleadoid = COALESCE(@empleadoid,''), fechahora = COALESCE(@fechahora,''), importeimpuesto = COALESCE(@importeimpuesto,''), total = COALESCE(@total,'0'), cerrado = COALESCE(@cerrado,'0'), cancelado = COALESCE(@cancelado,''), ticketcode = COALESCE(@ticketcode,''), fechahoracreacion = COALESCE(@fechahoracreacion,''), empleadocierreid = @empleadocierreid, ticketoriginalID = @ticketoriginalID, invitacion = @invitacion, pagoPorPuntos = @pagoporpuntos, descuentoGeneral = @descuentogeneral, facturaID = @facturaid 
                WHERE ticketid = @ticketid"; 
		 
			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(strSql))
			{
				// This parameter only selects the row in the WHERE clause and is not in the SET
				// list.
				DatabaseObj.Current.AddParameter(dbCommand, "@ticketid", DbType.Int32, 0, ParameterDirection.Input, true, ((System.Byte)(10)), ((System.Byte)(0)), null, DataRowVersion.Current, obj.TicketID);
				DatabaseObj.Current.AddParameter(dbCommand, "@cajaid", DbType.Int32, 0, ParameterDirection.Input, true, ((System.Byte)(10)), ((System.Byte)(0)), null, DataRowVersion.Current, obj.CajaID);
				DatabaseObj.Current.AddParameter(dbCommand, "@clienteid", DbType.Guid, 0, ParameterDirection.Input, true, ((System.Byte)(0)), ((System.Byte)(0)), null, DataRowVersion.Current, obj.ClienteID);
				DatabaseObj.Current.AddParameter(dbCommand, "@empleadoid", DbType.Guid, 0, ParameterDirection.Input, true, ((System.Byte)(0)), ((System.Byte)(0)), null, DataRowVersion.Current, obj.EmpleadoID);
				DatabaseObj.Current.AddParameter(dbCommand, "@fechahora", DbType.DateTime, 0, ParameterDirection.Input, true, ((System.Byte)(0)), ((System.Byte)(0)), null, DataRowVersion.Current, obj.FechaHora);
				DatabaseObj.Current.AddParameter(dbCommand, "@importeimpuesto", DbType.Currency, 0, ParameterDirection.Input, true, (System.Byte)19, (System.Byte)4, null, DataRowVersion.Current, obj.ImporteImpuesto);
				DatabaseObj.Current.AddParameter(dbCommand, "@total", DbType.Currency, 0, ParameterDirection.Input, true, (System.Byte)19, (System.Byte)4, null, DataRowVersion.Current, obj.Total);
				DatabaseObj.Current.AddParameter(dbCommand, "@cerrado", DbType.Boolean, 0, ParameterDirection.Input, true, ((System.Byte)(0)), ((System.Byte)(0)), null, DataRowVersion.Current, obj.Cerrado);
				DatabaseObj.Current.AddParameter(dbCommand, "@cancelado", DbType.Boolean, 0, ParameterDirection.Input, true, ((System.Byte)(0)), ((System.Byte)(0)), null, DataRowVersion.Current, obj.Cancelado);
				DatabaseObj.Current.AddParameter(dbCommand, "@ticketcode", DbType.String, 15, ParameterDirection.Input, true, ((System.Byte)(0)), ((System.Byte)(0)), null, DataRowVersion.Current, obj.TicketCode);
				DatabaseObj.Current.AddParameter(dbCommand, "@fechahoracreacion", DbType.DateTime, 0, ParameterDirection.Input, true, ((System.Byte)(0)), ((System.Byte)(0)), null, DataRowVersion.Current, obj.FechaHoraCreacion);
				DatabaseObj.Current.AddParameter(dbCommand, "@empleadocierreid", DbType.Guid, 0, ParameterDirection.Input, true, ((System.Byte)(0)), ((System.Byte)(0)), null, DataRowVersion.Current, (object)obj.EmpleadoCierreID ?? DBNull.Value );
				DatabaseObj.Current.AddParameter(dbCommand, "@ticketoriginalID", DbType.Int32, 0, ParameterDirection.Input, true, ((System.Byte)(10)), ((System.Byte)(0)), null, DataRowVersion.Current, obj.TicketOriginalID);
				DatabaseObj.Current.AddParameter(dbCommand, "@invitacion", DbType.Currency, 0, ParameterDirection.Input, true, (System.Byte)19, (System.Byte)4, null, DataRowVersion.Current, obj.Invitacion);
				DatabaseObj.Current.AddParameter(dbCommand, "@pagoporpuntos", DbType.Currency, 0, ParameterDirection.Input, true, (System.Byte)19, (System.Byte)4, null, DataRowVersion.Current, obj.PagoPorPuntos);
				DatabaseObj.Current.AddParameter(dbCommand, "@descuentogeneral", DbType.Double, 0, ParameterDirection.Input, true, ((System.Byte)(38)), ((System.Byte)(0)), null, DataRowVersion.Current, obj.DescuentoGeneral);
				DatabaseObj.Current.AddParameter(dbCommand, "@facturaid", DbType.Int32, 0, ParameterDirection.Input, true, ((System.Byte)(10)), ((System.Byte)(0)), null, DataRowVersion.Current, obj.FacturaID);
				// Exactly one row must change. If the ticket was deleted, or the id never existed,
				// zero rows change and the caller gets DBConcurrencyException instead of a silent
				// no-op.
				if (DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1)
				{
					throw new DBConcurrencyException(); 
				} 
			}
		} 
		

        /// <summary>
        /// Removes a single ticket by its key. Nothing else is touched by this statement.
        /// </summary>
        public static void Delete(ixsaNex.Pridabex.Data.Entities.TicketRowKey objKey)
		{ 
			string strSql = "DELETE FROM Ticket WHERE ticketid = @ticketid"; 
		 
			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(strSql))
			{
				DatabaseObj.Current.AddInParameter(dbCommand, "@ticketid", DbType.Int32, objKey.TicketID);
				// The same one-row rule as Update applies. Deleting a ticket that is already gone
				// affects zero rows and raises DBConcurrencyException, so a second delete of the
				// same key always throws.
				if (DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1)
				{
					throw new DBConcurrencyException(); 
				} 
			}
		} 
	} 
}
