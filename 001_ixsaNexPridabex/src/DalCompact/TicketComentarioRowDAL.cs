/*
 * Maps rows of the TicketComentario table, comments tied to a ticket line, to TicketComentarioRow
 * objects and back through the shared DatabaseObj.Current database. Get and GetList select the
 * same six columns in the same order and pass each row to Read, which loads them by position.
 * Insert binds the object's fields and reads the generated key back into it, and Update rewrites
 * every column by key. Update and Delete throw DBConcurrencyException unless exactly one row
 * changed, and Get throws ArgumentException when the key is absent.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ixsaNex.Pridabex.Data;
using ixsaNex.Pridabex.Data.Entities;
using ixsaNex.Pridabex.Biz.Data;
using ixsaNex.Pridabex.Biz;
using System.Data.SqlServerCe;
using System.Transactions;

// Dal class for table: TicketComentario
namespace ixsaNex.Pridabex.DalCompact
{
	/// <summary>
	/// Implements static methods to manage all accesses to table TicketComentario. This class is for internal use only. 
	/// Application code must not depend that this class exists, use instead ProviderFactory class.
	/// </summary>
	internal class TicketComentarioRowDAL
	{	
		/// <summary>
		/// Reads a record from the database and loads it inside a TicketComentarioRow instance.
		/// </summary>
		public static void Read(TicketComentarioRow obj, IDataRecord dr)
		{
			// Loads object
			obj.TicketComentarioID = dr.GetInt32(0);
			// Columns are read by position with no NULL checks, so all six, including the comment
			// text, are expected to hold values. Rows with Eliminado set are still returned by Get
			// and GetList, since neither query filters on that column.
			obj.TicketLineaID = dr.GetInt32(1);
			obj.Fecha = dr.GetDateTime(2);
			obj.EmpleadoID = dr.GetGuid(3);
			obj.Comentario = dr.GetString(4);
			obj.Eliminado = dr.GetBoolean(5);

			
		}
		
		/// <summary>
		/// Reads a record using the primary key and loads it in an existing TicketComentarioRow instance.
		/// </summary>
		public static void Get(TicketComentarioRowKey objKey, TicketComentarioRow obj)
		{
			// The column order must match Read's ordinals and the list in GetList.
			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand("SELECT ticketcomentarioID, ticketlineaID, fecha, empleadoID, comentario, eliminado FROM TicketComentario WHERE ticketcomentarioID = @ticketcomentarioID"))
			{
				DatabaseObj.Current.AddInParameter(dbCommand, "@ticketcomentarioid", DbType.Int32, objKey.TicketComentarioID);
				using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCommand))
				{
					if (reader.Read())
					{
						Read(obj, reader);
						return;
					}
				}
			}
			// Reached only when no comment has the key. In that case Read was never called, so obj
			// keeps its previous values.
			throw new ArgumentException();
		}
		
		
		/// <summary>
		/// Reads all records from the table executing a table scan. May be not performant for large tables.
		/// </summary>
		public static void GetList(IList collection)
		{
			// There is no filter on eliminado or on the ticket line, so every comment in the table
			// is read. Rows are appended to the caller's collection without clearing it first.
			string sGetQuery = "SELECT ticketcomentarioID, ticketlineaID, fecha, empleadoID, comentario, eliminado FROM TicketComentario";
			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sGetQuery))
			{
				using (IDataReader reader = DatabaseObj.Current.ExecuteReader(dbCommand))
				{
					while (reader.Read())
					{
						TicketComentarioRow obj = new TicketComentarioRow();
						Read(obj, reader);
						collection.Add(obj);
					}
				}
			}
		}

		
		/// <summary>
		/// Inserts a record into the database based on the values inside the TicketComentarioRow.
		/// After the execution, the object is filled with the actual values in the database, in case
		/// any field is calculated at the database level/
		/// </summary>
		public static void Insert(TicketComentarioRow obj)
		{
			DbCommand dbCommand;
			int iRowsAffected;

			// ticketcomentarioID is left out, so the database assigns the key. Only the line and
			// employee columns get COALESCE fallbacks; fecha, comentario and eliminado are
			// inserted exactly as bound.
			string sInsertQuery = "INSERT INTO TicketComentario (ticketlineaID, fecha, empleadoID, comentario, eliminado) VALUES (COALESCE(@ticketlineaID, '0'), @fecha, COALESCE(@empleadoid, ''), @comentario, @eliminado)";

			
			// Both commands share the scope's connection, so @@IDENTITY is this insert's key.
			using (TransactionScope scope = new TransactionScope())
			{
				using (dbCommand = DatabaseObj.Current.GetSqlStringCommand(sInsertQuery))
				{
					DatabaseObj.Current.AddParameter(dbCommand, "@ticketlineaID", DbType.Int32, 0, ParameterDirection.Input, true, (System.Byte)10, (System.Byte)0, null, DataRowVersion.Current, obj.TicketLineaID);
					DatabaseObj.Current.AddParameter(dbCommand, "@fecha", DbType.DateTime, 0, ParameterDirection.Input, true, (System.Byte)19, (System.Byte)4, null, DataRowVersion.Current, obj.Fecha);
					DatabaseObj.Current.AddParameter(dbCommand, "@empleadoid", DbType.Guid, 0, ParameterDirection.Input, true, (System.Byte)0, (System.Byte)0, null, DataRowVersion.Current, obj.EmpleadoID);
					DatabaseObj.Current.AddParameter(dbCommand, "@comentario", DbType.String, 0, ParameterDirection.Input, true, (System.Byte)19, (System.Byte)4, null, DataRowVersion.Current, obj.Comentario);
					DatabaseObj.Current.AddParameter(dbCommand, "@eliminado", DbType.Boolean, 0, ParameterDirection.Input, true, (System.Byte)10, (System.Byte)0, null, DataRowVersion.Current, obj.Eliminado);

					iRowsAffected = DatabaseObj.Current.ExecuteNonQuery(dbCommand);
				}
				// The new key is read back as the identity this insert generated and stored in the
				// object, the same way the line insert does.
				iRowsAffected = Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(CommandType.Text, "SELECT @@IDENTITY"));
				scope.Complete();
			}

			obj.TicketComentarioID = iRowsAffected;
		}
		
		
		
		/// <summary>
		/// Updates a record in the database based on the values inside the given TicketComentarioRow.
		/// </summary>
		public static void Update(TicketComentarioRow obj)
		{
			// All five data columns are rewritten from the object, including eliminado, so
			// changing that flag goes through this update and leaves the row in place.
			string sUpdateQuery = "UPDATE TicketComentario SET ticketlineaID = COALESCE(@ticketlineaID,'0'), fecha = @fecha, empleadoid = COALESCE(@empleadoid,'0'), comentario = @comentario, eliminado = @eliminado WHERE ticketcomentarioid = @ticketcomentarioid";

			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sUpdateQuery))
			{
				DatabaseObj.Current.AddParameter(dbCommand, "@ticketlineaID", DbType.Int32, 0, ParameterDirection.Input, true, (System.Byte)10, (System.Byte)0, null, DataRowVersion.Current, obj.TicketLineaID);
				DatabaseObj.Current.AddParameter(dbCommand, "@fecha", DbType.DateTime, 0, ParameterDirection.Input, true, (System.Byte)19, (System.Byte)4, null, DataRowVersion.Current, obj.Fecha);
				DatabaseObj.Current.AddParameter(dbCommand, "@empleadoid", DbType.Guid, 0, ParameterDirection.Input, true, (System.Byte)0, (System.Byte)0, null, DataRowVersion.Current, obj.EmpleadoID);
				DatabaseObj.Current.AddParameter(dbCommand, "@comentario", DbType.String, 0, ParameterDirection.Input, true, (System.Byte)19, (System.Byte)4, null, DataRowVersion.Current, obj.Comentario);
				DatabaseObj.Current.AddParameter(dbCommand, "@eliminado", DbType.Boolean, 0, ParameterDirection.Input, true, (System.Byte)10, (System.Byte)0, null, DataRowVersion.Current, obj.Eliminado);

				// Zero affected rows means no comment has this key any more, which raises
				// DBConcurrencyException.
				if (DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1) throw new DBConcurrencyException();
			}
		}
		
		
		
		/// <summary>
		/// Deletes a record from the database, using the primary key to identify it.
		/// </summary>
		public static void Delete(TicketComentarioRowKey objKey)
		{
			string sDeleteQuery = "DELETE FROM TicketComentario WHERE ticketcomentarioid = @ticketcomentarioid";

			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sDeleteQuery))
			{
				DatabaseObj.Current.AddInParameter(dbCommand, "@ticketcomentarioid", DbType.Int32, objKey.TicketComentarioID);
				
				// This removes the row itself rather than setting eliminado. A key that no longer
				// exists gives zero rows and raises DBConcurrencyException.
				if (DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1) throw new DBConcurrencyException();
			}
		}
		
		
	}
}
