/*
 * Maps rows of the TicketLinea table to TicketLineaRow objects and back, sending every command
 * through the shared DatabaseObj.Current database. Get and GetList select the same nineteen
 * columns in the same order and pass each reader row to Read, which fills the object by column
 * position. Insert and Update bind every field of the object as a parameter and send empty
 * nullable ids as DBNull. Insert then reads the generated key back into the object. Get signals a
 * missing row with ArgumentException, while Update and Delete raise DBConcurrencyException unless
 * exactly one row changed.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ixsaNex.Pridabex.Data;
using ixsaNex.Pridabex.Data.Entities;
using ixsaNex.Pridabex.Biz.Data;
using ixsaNex.Pridabex.Biz;
using System.Data.SqlServerCe;
using System.Transactions;

// Dal class for table: TicketLinea
namespace ixsaNex.Pridabex.DalCompact
{
	/// <summary>
	/// Implements static methods to manage all accesses to table TicketLinea. This class is for internal use only. 
	/// Application code must not depend that this class exists, use instead ProviderFactory class.
	/// </summary>
	internal class TicketLineaRowDAL
	{	
		/// <summary>
		/// Reads a record from the database and loads it inside a TicketLineaRow instance.
		/// </summary>
		public static void Read(TicketLineaRow obj, IDataRecord dr)
		{
			// Loads object
			obj.TicketLineaID = dr.GetInt32(0);
			// Read fills fields by ordinal, so it depends on the column order of the SELECT lists
			// in Get and GetList, from position 0 for the line key through 18 for the original
			// line total. Columns 0 to 10 and 18 are read with no IsDBNull check, so the code
			// expects them never to hold NULL.
			obj.TicketID = dr.GetInt32(1);
			obj.EmpleadoID = dr.GetGuid(2);
			obj.Coste = dr.GetDecimal(3);
			obj.Cantidad = dr.GetInt32(4);
			obj.Bonificacion = dr.GetInt32(5);
			obj.Descuento = dr.GetDouble(6);
			obj.TotalLinea = dr.GetDecimal(7);
			obj.TotalImpuesto = dr.GetDecimal(8);
			obj.PorcImpuesto = dr.GetDouble(9);
			obj.Pvp = dr.GetDecimal(10);
			// Nullable references load as null properties instead of zero or an empty Guid when
			// the column is NULL. Each getter type must match its column: the product, service and
			// voucher ids are Int64, the client voucher and original line ids are Int32, and the
			// secondary employee is a Guid.
			obj.ProductoID = dr.IsDBNull(11) ? (Int64?) null : dr.GetInt64(11);
			obj.ServicioID = dr.IsDBNull(12) ? (Int64?) null : dr.GetInt64(12);
			obj.BonoID = dr.IsDBNull(13) ? (Int64?) null : dr.GetInt64(13);
			obj.ClienteServicioBonoID = dr.IsDBNull(14) ? (Int32?)null : dr.GetInt32(14);
			obj.TicketLineaOriginalID = dr.IsDBNull(15) ? (int?)null : dr.GetInt32(15);
			obj.EmpleadoSecundarioID = dr.IsDBNull(16) ? (Guid?)null : dr.GetGuid(16);

            // A NULL commission share loads as 100.0, giving the main employee the whole line. For
            // example, a row with NULL in column 17 loads 100.0, and a row storing 60 loads 60.0.
            obj.PorcComisionEmpPrincipal = !dr.IsDBNull(17) ? dr.GetDouble(17) : 100.0d;
			obj.TotalLineaOriginal = dr.GetDecimal(18);

			
		}
		
		/// <summary>
		/// Reads a record using the primary key and loads it in an existing TicketLineaRow instance.
		/// </summary>
		public static void Get(TicketLineaRowKey objKey, TicketLineaRow obj)
		{
			// The column list must stay in the order Read expects and match the list in GetList,
			// since both feed Read by position.
			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand("SELECT ticketLineaID, ticketID, empleadoID, coste, cantidad, bonificacion, descuento, totalLinea, totalImpuesto, porcImpuesto, pvp, productoID, servicioID, bonoID, clienteServicioBonoID, ticketlineaoriginalID, empleadoSecundarioID, porcComisionEmpPrincipal, totalLineaOriginal FROM TicketLinea WHERE ticketLineaID = @ticketLineaID"))
			{
				DatabaseObj.Current.AddInParameter(dbCommand, "@ticketlineaid", DbType.Int32, objKey.TicketLineaID);
				using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCommand))
				{
					// The query filters on the primary key, so at most one row can match.
					// Returning here skips the throw below.
					if (reader.Read())
					{
						Read(obj, reader);
						return;
					}
				}
			}
			// Reached only when no row has the given key, after the reader and command have been
			// disposed. In that case Read was never called, so obj keeps its previous values.
			throw new ArgumentException();
		}
		
		
		/// <summary>
		/// Reads all records from the table executing a table scan. May be not performant for large tables.
		/// </summary>
		public static void GetList(IList collection)
		{
			// Same nineteen columns in the same order as Get. There is no WHERE or ORDER BY, so
			// the whole table is read in whatever order the engine returns it.
			string sGetQuery = "SELECT ticketLineaID, ticketID, empleadoID, coste, cantidad, bonificacion, descuento, totalLinea, totalImpuesto, porcImpuesto, pvp, productoID, servicioID, bonoID, clienteServicioBonoID, ticketlineaoriginalID, empleadoSecundarioID, porcComisionEmpPrincipal, totalLineaOriginal FROM TicketLinea";
			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sGetQuery))
			{
				using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCommand))
				{
					// Each row becomes a fresh TicketLineaRow appended to the caller's collection,
					// which is not cleared first. An empty table leaves the collection as it was.
					while (reader.Read())
					{
						TicketLineaRow obj = new TicketLineaRow();
						Read(obj, reader);
						collection.Add(obj);
					}
				}
			}
		}

		
		/// <summary>
		/// Inserts a record into the database based on the values inside the TicketLineaRow.
		/// After the execution, the object is filled with the actual values in the database, in case
		/// any field is calculated at the database level/
		/// </summary>
		public static void Insert(TicketLineaRow obj)
		{
			DbCommand dbCommand;
			int iRowsAffected;

			// ticketLineaID is not in the column list, so the database assigns the key. COALESCE
			// substitutes a fallback when a required parameter is NULL, and the commission share
			// falls back to 100, the same default Read applies. The item, voucher, original-line
			// and secondary-employee columns and the original total take the parameter as given,
			// so they can be stored as NULL.
			string sInsertQuery = "INSERT INTO TicketLinea (ticketid, empleadoid, coste, cantidad, bonificacion, descuento, totallinea, totalimpuesto, porcimpuesto, pvp, productoid, servicioid, bonoid, clienteserviciobonoid, ticketlineaoriginalID, empleadoSecundarioID, porcComisionEmpPrincipal, totalLineaOriginal) VALUES (COALESCE(@ticketid, '0'), COALESCE(@empleadoid, ''), COALESCE(@coste, '0'), COALESCE(@cantidad, '0'), COALESCE(@bonificacion, '0'), COALESCE(@descuento, '0'), COALESCE(@totallinea, '0'), COALESCE(@totalimpuesto, '0'), COALESCE(@porcimpuesto, '0'), COALESCE(@pvp, '0'), @productoid, @servicioid, @bonoid, @clienteserviciobonoid, @ticketlineaoriginalid, @empleadosecundarioid, COALESCE(@porccomisionempprincipal, 100), @totallineaoriginal)";

			
			// Both commands share the scope's connection, so @@IDENTITY is this insert's key.
			using (TransactionScope scope = new TransactionScope())
			{
				using (dbCommand = DatabaseObj.Current.GetSqlStringCommand(sInsertQuery))
				{
					// Each AddParameter call fixes the type, precision and scale of one column. Money
					// columns use Currency with precision 19 and scale 4, and percentages use Double.
					DatabaseObj.Current.AddParameter(dbCommand, "@ticketid", DbType.Int32, 0, ParameterDirection.Input, true, (System.Byte)10, (System.Byte)0, null, DataRowVersion.Current, obj.TicketID);
					DatabaseObj.Current.AddParameter(dbCommand, "@empleadoid", DbType.Guid, 0, ParameterDirection.Input, true, (System.Byte)0, (System.Byte)0, null, DataRowVersion.Current, obj.EmpleadoID);
					DatabaseObj.Current.AddParameter(dbCommand, "@coste", DbType.Currency, 0, ParameterDirection.Input, true, (System.Byte)19, (System.Byte)4, null, DataRowVersion.Current, obj.Coste);
					DatabaseObj.Current.AddParameter(dbCommand, "@cantidad", DbType.Int32, 0, ParameterDirection.Input, true, (System.Byte)10, (System.Byte)0, null, DataRowVersion.Current, obj.Cantidad);
					DatabaseObj.Current.AddParameter(dbCommand, "@bonificacion", DbType.Int32, 0, ParameterDirection.Input, true, (System.Byte)10, (System.Byte)0, null, DataRowVersion.Current, obj.Bonificacion);
					DatabaseObj.Current.AddParameter(dbCommand, "@descuento", DbType.Double, 0, ParameterDirection.Input, true, (System.Byte)38, (System.Byte)0, null, DataRowVersion.Current, obj.Descuento);
					DatabaseObj.Current.AddParameter(dbCommand, "@totallinea", DbType.Currency, 0, ParameterDirection.Input, true, (System.Byte)19, (System.Byte)4, null, DataRowVersion.Current, obj.TotalLinea);
					DatabaseObj.Current.AddParameter(dbCommand, "@totalimpuesto", DbType.Currency, 0, ParameterDirection.Input, true, (System.Byte)19, (System.Byte)4, null, DataRowVersion.Current, obj.TotalImpuesto);
					DatabaseObj.Current.AddParameter(dbCommand, "@porcimpuesto", DbType.Double, 0, ParameterDirection.Input, true, (System.Byte)38, (System.Byte)0, null, DataRowVersion.Current, obj.PorcImpuesto);
					DatabaseObj.Current.AddParameter(dbCommand, "@pvp", DbType.Currency, 0, ParameterDirection.Input, true, (System.Byte)19, (System.Byte)4, null, DataRowVersion.Current, obj.Pvp);
					// An id without a value is sent as DBNull.Value so the column stays NULL, which Read
					// turns back into a null property.
					DatabaseObj.Current.AddParameter(dbCommand, "@productoid", DbType.Int64, 0, ParameterDirection.Input, true, (System.Byte)19, (System.Byte)0, null, DataRowVersion.Current, obj.ProductoID.HasValue ? (object)obj.ProductoID : System.DBNull.Value);
					DatabaseObj.Current.AddParameter(dbCommand, "@servicioid", DbType.Int64, 0, ParameterDirection.Input, true, (System.Byte)19, (System.Byte)0, null, DataRowVersion.Current, obj.ServicioID.HasValue ? (object)obj.ServicioID : System.DBNull.Value);
					DatabaseObj.Current.AddParameter(dbCommand, "@bonoid", DbType.Int64, 0, ParameterDirection.Input, true, (System.Byte)19, (System.Byte)0, null, DataRowVersion.Current, obj.BonoID.HasValue ? (object)obj.BonoID : System.DBNull.Value);
					DatabaseObj.Current.AddParameter(dbCommand, "@clienteserviciobonoid", DbType.Int32, 0, ParameterDirection.Input, true, (System.Byte)10, (System.Byte)0, null, DataRowVersion.Current, obj.ClienteServicioBonoID.HasValue ? (object)obj.ClienteServicioBonoID : System.DBNull.Value);
					DatabaseObj.Current.AddParameter(dbCommand, "@ticketlineaoriginalid", DbType.Int32, 0, ParameterDirection.Input, true, (System.Byte)10, (System.Byte)0, null, DataRowVersion.Current, obj.TicketLineaOriginalID.HasValue ? (object)obj.TicketLineaOriginalID : System.DBNull.Value);
					DatabaseObj.Current.AddParameter(dbCommand, "@empleadosecundarioid", DbType.Guid, 0, ParameterDirection.Input, true, (System.Byte)0, (System.Byte)0, null, DataRowVersion.Current, obj.EmpleadoSecundarioID.HasValue ? (object)obj.EmpleadoSecundarioID : System.DBNull.Value);
					DatabaseObj.Current.AddParameter(dbCommand, "@porccomisionempprincipal", DbType.Double, 0, ParameterDirection.Input, true, (System.Byte)38, (System.Byte)0, null, DataRowVersion.Current, obj.PorcComisionEmpPrincipal);
	                DatabaseObj.Current.AddParameter(dbCommand, "@totallineaoriginal", DbType.Currency, 0, ParameterDirection.Input, true, (System.Byte)19, (System.Byte)4, null, DataRowVersion.Current, obj.TotalLineaOriginal);

					iRowsAffected = DatabaseObj.Current.ExecuteNonQuery(dbCommand);
				}
				// The new key is taken as the identity the insert generated. That key, not a row
				// count despite the variable's name, is what gets stored.
				iRowsAffected = Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(CommandType.Text, "SELECT @@IDENTITY"));
				scope.Complete();
			}

			// Writing the key back lets later Update or Delete calls on this same object target
			// the inserted row.
			obj.TicketLineaID = iRowsAffected;
		}
		
		
		
		/// <summary>
		/// Updates a record in the database based on the values inside the given TicketLineaRow.
		/// </summary>
		public static void Update(TicketLineaRow obj)
		{
			// Every column except the key is overwritten from the object. The WHERE clause uses
			// the primary key, so at most one row can change.
			string sUpdateQuery = "UPDATE TicketLinea SET ticketid = COALESCE(@ticketid,'0'), empleadoid = COALESCE(@empleadoid,'0'), coste = COALESCE(@coste,''), cantidad = COALESCE(@cantidad,'0'), bonificacion = COALESCE(@bonificacion,'0'), descuento = COALESCE(@descuento,'0'), totallinea = COALESCE(@totallinea,'0'), totalimpuesto = COALESCE(@totalimpuesto,'0'), porcimpuesto = COALESCE(@porcimpuesto,'0'), pvp = COALESCE(@pvp,'0'), productoid = @productoid, servicioid = @servicioid, bonoid = @bonoid, clienteserviciobonoid = @clienteserviciobonoid, ticketlineaoriginalID = @ticketlineaoriginalID, empleadoSecundarioID = @empleadosecundarioid, porcComisionEmpPrincipal = @porccomisionempprincipal, totalLineaOriginal = @totallineaoriginal WHERE ticketlineaid = @ticketlineaid";

			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sUpdateQuery))
			{
				// The key parameter feeds only the WHERE clause; all the others feed the SET list.
				DatabaseObj.Current.AddParameter(dbCommand, "@ticketlineaid", DbType.Int32, 0, ParameterDirection.Input, true, (System.Byte)10, (System.Byte)0, null, DataRowVersion.Current, obj.TicketLineaID);
				DatabaseObj.Current.AddParameter(dbCommand, "@ticketid", DbType.Int32, 0, ParameterDirection.Input, true, (System.Byte)10, (System.Byte)0, null, DataRowVersion.Current, obj.TicketID);
				DatabaseObj.Current.AddParameter(dbCommand, "@empleadoid", DbType.Guid, 0, ParameterDirection.Input, true, (System.Byte)0, (System.Byte)0, null, DataRowVersion.Current, obj.EmpleadoID);
				DatabaseObj.Current.AddParameter(dbCommand, "@coste", DbType.Currency, 0, ParameterDirection.Input, true, (System.Byte)19, (System.Byte)4, null, DataRowVersion.Current, obj.Coste);
				DatabaseObj.Current.AddParameter(dbCommand, "@cantidad", DbType.Int32, 0, ParameterDirection.Input, true, (System.Byte)10, (System.Byte)0, null, DataRowVersion.Current, obj.Cantidad);
				DatabaseObj.Current.AddParameter(dbCommand, "@bonificacion", DbType.Int32, 0, ParameterDirection.Input, true, (System.Byte)10, (System.Byte)0, null, DataRowVersion.Current, obj.Bonificacion);
				DatabaseObj.Current.AddParameter(dbCommand, "@descuento", DbType.Double, 0, ParameterDirection.Input, true, (System.Byte)38, (System.Byte)0, null, DataRowVersion.Current, obj.Descuento);
				DatabaseObj.Current.AddParameter(dbCommand, "@totallinea", DbType.Currency, 0, ParameterDirection.Input, true, (System.Byte)19, (System.Byte)4, null, DataRowVersion.Current, obj.TotalLinea);
				DatabaseObj.Current.AddParameter(dbCommand, "@totalimpuesto", DbType.Currency, 0, ParameterDirection.Input, true, (System.Byte)19, (System.Byte)4, null, DataRowVersion.Current, obj.TotalImpuesto);
				DatabaseObj.Current.AddParameter(dbCommand, "@porcimpuesto", DbType.Double, 0, ParameterDirection.Input, true, (System.Byte)38, (System.Byte)0, null, DataRowVersion.Current, obj.PorcImpuesto);
				DatabaseObj.Current.AddParameter(dbCommand, "@pvp", DbType.Currency, 0, ParameterDirection.Input, true, (System.Byte)19, (System.Byte)4, null, DataRowVersion.Current, obj.Pvp);
				DatabaseObj.Current.AddParameter(dbCommand, "@productoid", DbType.Int64, 0, ParameterDirection.Input, true, (System.Byte)19, (System.Byte)0, null, DataRowVersion.Current, obj.ProductoID.HasValue ? (object)obj.ProductoID : System.DBNull.Value);
				DatabaseObj.Current.AddParameter(dbCommand, "@servicioid", DbType.Int64, 0, ParameterDirection.Input, true, (System.Byte)19, (System.Byte)0, null, DataRowVersion.Current, obj.ServicioID.HasValue ? (object)obj.ServicioID : System.DBNull.Value);
				DatabaseObj.Current.AddParameter(dbCommand, "@bonoid", DbType.Int64, 0, ParameterDirection.Input, true, (System.Byte)19, (System.Byte)0, null, DataRowVersion.Current, obj.BonoID.HasValue ? (object)obj.BonoID : System.DBNull.Value);
				DatabaseObj.Current.AddParameter(dbCommand, "@clienteserviciobonoid", DbType.Int32, 0, ParameterDirection.Input, true, (System.Byte)10, (System.Byte)0, null, DataRowVersion.Current, obj.ClienteServicioBonoID.HasValue ? (object)obj.ClienteServicioBonoID : System.DBNull.Value);
				DatabaseObj.Current.AddParameter(dbCommand, "@ticketlineaoriginalID", DbType.Int32, 0, ParameterDirection.Input, true, (System.Byte)10, (System.Byte)0, null, DataRowVersion.Current, obj.TicketLineaOriginalID.HasValue ? (object)obj.TicketLineaOriginalID : System.DBNull.Value);
				// Unlike Insert, an empty Guid for the secondary employee is also stored as NULL.
				// So a line saved with Guid.Empty reads back with EmpleadoSecundarioID null.
				DatabaseObj.Current.AddParameter(dbCommand, "@empleadosecundarioid", DbType.Guid, 0, ParameterDirection.Input, true, (System.Byte)0, (System.Byte)0, null, DataRowVersion.Current, obj.EmpleadoSecundarioID.HasValue && obj.EmpleadoSecundarioID.Value != Guid.Empty ? (object)obj.EmpleadoSecundarioID : System.DBNull.Value);
				DatabaseObj.Current.AddParameter(dbCommand, "@porccomisionempprincipal", DbType.Double, 0, ParameterDirection.Input, true, (System.Byte)38, (System.Byte)0, null, DataRowVersion.Current, obj.PorcComisionEmpPrincipal);
                DatabaseObj.Current.AddParameter(dbCommand, "@totallineaoriginal", DbType.Currency, 0, ParameterDirection.Input, true, (System.Byte)19, (System.Byte)4, null, DataRowVersion.Current, obj.TotalLineaOriginal);

				// Zero affected rows means no row has this key, for example because it was deleted
				// after being read. That case surfaces as DBConcurrencyException instead of
				// passing silently.
				if (DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1) throw new DBConcurrencyException();
			}
		}
		
		
		
		/// <summary>
		/// Deletes a record from the database, using the primary key to identify it.
		/// </summary>
		public static void Delete(TicketLineaRowKey objKey)
		{
			// Removes one line by its key only. Comments in TicketComentario that point at the
			// line through ticketlineaID are not touched here.
			string sDeleteQuery = "DELETE FROM TicketLinea WHERE ticketlineaid = @ticketlineaid";

			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sDeleteQuery))
			{
				DatabaseObj.Current.AddInParameter(dbCommand, "@ticketlineaid", DbType.Int32, objKey.TicketLineaID);
				
				// A missing key gives zero affected rows, so deleting the same key twice throws
				// DBConcurrencyException on the second call.
				if (DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1) throw new DBConcurrencyException();
			}
		}
		
		
	}
}
