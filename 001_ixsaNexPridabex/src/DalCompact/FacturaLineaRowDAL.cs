/*
 * Maps invoice lines between the FacturaLinea table and FacturaLineaRow objects through static
 * read, get, list, insert, update and delete methods. Get and GetList share one fifteen-column
 * SELECT and pass each record to Read, whose ordinals rely on that order. Three nullable link
 * columns (product, service and voucher) use IsDBNull when read and DBNull.Value when written, so
 * a missing link is kept as NULL and not as 0. Insert reads the new identifier back with a second
 * statement after the row is written. Update and Delete require exactly one affected row. Each
 * method creates and disposes its own command, and no state is kept between calls.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;
using System.Transactions;
using ixsaNex.Pridabex.Data.Entities;
using ixsaNex.Pridabex.Biz.Data;

namespace ixsaNex.Pridabex.DalCompact
{
	/// <summary>
	/// Every member is static and the class holds no fields, so callers need no instance and no
	/// call order.
	/// </summary>
	internal class FacturaLineaRowDAL
	{


		/// <summary>
		/// Create a <see cref="FacturaLineaRow" /> object given a valid DataRecord
		/// </summary>
		public static void Read(FacturaLineaRow obj, IDataRecord dr)
		{
			// Ordinals 0 to 14 match the column order of the SELECT in Get and GetList, so any
			// change to that list must be made here too.
			obj.FacturaLineaID = dr.GetInt32(0);
			obj.FacturaID = dr.GetInt32(1);
			obj.TicketLineaID = dr.GetInt32(2);
			obj.Cantidad = dr.GetInt32(3);
			obj.Bonificacion = dr.GetInt32(4);
			// Descuento and PorcImpuesto are read as double, while the amount columns are read as
			// decimal.
			obj.Descuento = dr.GetDouble(5);
			obj.TotalLinea = dr.GetDecimal(6);
			obj.TotalImpuesto = dr.GetDecimal(7);
			obj.PorcImpuesto = dr.GetDouble(8);
			obj.PU = dr.GetDecimal(9);
			// IsDBNull is checked first because GetInt64 cannot read a NULL; a line with only
			// ServicioID = 7 set reads back as ProductoID null, ServicioID 7 and BonoID null.
			obj.ProductoID = dr.IsDBNull(10) ? (long?) null : dr.GetInt64(10);
			obj.ServicioID = dr.IsDBNull(11) ? (long?) null : dr.GetInt64(11);
			obj.BonoID = dr.IsDBNull(12) ? (long?) null : dr.GetInt64(12);
			// ItemName and the other non-link columns use plain getters, so a NULL there makes the
			// read fail.
			obj.ItemName = dr.GetString(13);
			obj.TotalBase = dr.GetDecimal(14);
		}


		/// <summary>
		/// Load a <see cref="FacturaLineaRow" /> object from the database using a valid <see cref="FacturaLineaRowKey" />
		/// </summary>
		public static void Get(FacturaLineaRowKey objKey,  FacturaLineaRow obj)
		{
			// Same column list as GetList, filtered on the FacturaLineaID key, so at most one row
			// comes back.
			const string commandStr = "SELECT facturaLineaID, facturaID, ticketLineaID, cantidad, bonificacion, descuento, totalLinea, totalImpuesto, porcImpuesto, pu, productoID, servicioID, bonoID, itemName, TotalBase FROM FacturaLinea WHERE FacturaLineaID = @facturalineaID";
			
			using(var cmd = DatabaseObj.Current.GetSqlStringCommand(commandStr))
			{
				DatabaseObj.Current.AddInParameter(cmd, "@facturalineaID", DbType.Int32, objKey.FacturaLineaID);
				using(IDataReader dr = DatabaseObj.Current.ExecuteReader(cmd))
				{
					// When no line has the given ID, an ArgumentException is thrown and obj stays
					// unchanged.
					if (dr.Read())
					{
						Read(obj, dr);
					}
					else
					{
						throw new ArgumentException();
					}
				}
			}
		}

		/// <summary>
		/// Load a collection of <see cref="FacturaLineaRow" /> objects
		/// </summary>
		public static void GetList(IList collection)
		{
			// Every line of every invoice is returned, with no filter by FacturaID and no
			// ordering.
			const string commandStr = "SELECT facturaLineaID, facturaID, ticketLineaID, cantidad, bonificacion, descuento, totalLinea, totalImpuesto, porcImpuesto, pu, productoID, servicioID, bonoID, itemName, TotalBase FROM FacturaLinea";
			
			using(var cmd = DatabaseObj.Current.GetSqlStringCommand(commandStr))
			{
				using (IDataReader dr = DatabaseObj.Current.ExecuteReader(cmd))
				{
					// Each record becomes a new object appended to the caller's list; items
					// already in the list stay, and an empty table adds nothing.
					while (dr.Read())
					{
						var obj = new FacturaLineaRow();
						Read(obj, dr);
						collection.Add(obj);
					}
				}
			}
		}


		/// <summary>
		/// Insert a <see cref="FacturaLineaRow" /> into the database 
		/// </summary>
		public static void Insert(FacturaLineaRow obj)
		{
			// After the insert, this reads back the new key, because FacturaLineaID is not among
			// the inserted columns and the database assigns it.
			const string commandStrId = "SELECT @@IDENTITY";
			// Numeric parameters fall back to 0 through COALESCE, while the three link IDs and
			// itemName have no COALESCE, so a NULL given for them is stored as NULL.
			const string commandStr = "INSERT INTO FacturaLinea (facturaID, ticketLineaID, cantidad, bonificacion, descuento, totalLinea, totalImpuesto, porcImpuesto, pu, productoID, servicioID, bonoID, itemName, TotalBase) VALUES (COALESCE(@facturaid, 0), COALESCE(@ticketlineaid, 0), COALESCE(@cantidad, 0), COALESCE(@bonificacion, 0), COALESCE(@descuento, 0), COALESCE(@totallinea, 0), COALESCE(@totalimpuesto, 0), COALESCE(@porcimpuesto, 0), COALESCE(@pu, 0), @productoid, @servicioid, @bonoid, @itemname, COALESCE(@totalbase, 0))";
			
			using(var cmd = DatabaseObj.Current.GetSqlStringCommand(commandStr))
			{
				// The integer parameters use precision 10; Descuento and PorcImpuesto are sent as
				// Double.
				DatabaseObj.Current.AddParameter(cmd, "@facturaid", DbType.Int32, 0,ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current,obj.FacturaID);
				DatabaseObj.Current.AddParameter(cmd, "@ticketlineaid", DbType.Int32, 0,ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current,obj.TicketLineaID);
				DatabaseObj.Current.AddParameter(cmd, "@cantidad", DbType.Int32, 0,ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current,obj.Cantidad);
				DatabaseObj.Current.AddParameter(cmd, "@bonificacion", DbType.Int32, 0,ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current,obj.Bonificacion);
				DatabaseObj.Current.AddParameter(cmd, "@descuento", DbType.Double, 0,ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current,obj.Descuento);
				// Money values go as Currency with precision 19 and scale 4, so a line total of
				// 12.5 is sent as 12.5000.
				DatabaseObj.Current.AddParameter(cmd, "@totallinea", DbType.Currency, 0,ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current,obj.TotalLinea);
				DatabaseObj.Current.AddParameter(cmd, "@totalimpuesto", DbType.Currency, 0,ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current,obj.TotalImpuesto);
				DatabaseObj.Current.AddParameter(cmd, "@porcimpuesto", DbType.Double, 0,ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current,obj.PorcImpuesto);
				DatabaseObj.Current.AddParameter(cmd, "@pu", DbType.Currency, 0,ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current,obj.PU);
				// A null ID is swapped for DBNull.Value so the parameter carries a database NULL;
				// with ProductoID = 3, the column gets 3, and with no value it gets NULL.
				DatabaseObj.Current.AddParameter(cmd, "@productoid", DbType.Int64, 0,ParameterDirection.Input, true, 19, 0, null, DataRowVersion.Current,obj.ProductoID.HasValue ? obj.ProductoID : (object) DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@servicioid", DbType.Int64, 0,ParameterDirection.Input, true, 19, 0, null, DataRowVersion.Current,obj.ServicioID.HasValue ? obj.ServicioID : (object) DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@bonoid", DbType.Int64, 0,ParameterDirection.Input, true, 19, 0, null, DataRowVersion.Current,obj.BonoID.HasValue ? obj.BonoID : (object) DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@itemname", DbType.String, 100,ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current,obj.ItemName);
				DatabaseObj.Current.AddParameter(cmd, "@totalbase", DbType.Currency, 0,ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current,obj.TotalBase);
				
				int _ret;
				// Both commands share the scope's connection, so @@IDENTITY is this insert's key.
				using (TransactionScope scope = new TransactionScope())
				{
					// execute the query and set the new identifier returned
					_ret = DatabaseObj.Current.ExecuteNonQuery(cmd);
					_ret = Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(CommandType.Text, commandStrId));
					scope.Complete();
				}
				obj.FacturaLineaID = _ret;
			}
		}


		/// <summary>
		/// Update a <see cref="FacturaLineaRow" /> into the database 
		/// </summary>
		public static void Update(FacturaLineaRow obj)
		{
			// Numeric columns fall back to 0 when their parameter is null, while the link IDs and
			// itemName are written as given, which lets an update clear a product, service or
			// voucher link to NULL.
			const string commandStr = "UPDATE FacturaLinea SET facturaid = COALESCE(@facturaid,'0'), ticketlineaid = COALESCE(@ticketlineaid,'0'), cantidad = COALESCE(@cantidad,'0'), bonificacion = COALESCE(@bonificacion,'0'), descuento = COALESCE(@descuento,'0'), totallinea = COALESCE(@totallinea, 0), totalimpuesto = COALESCE(@totalimpuesto, 0), porcimpuesto = COALESCE(@porcimpuesto, 0), pu = COALESCE(@pu, 0), productoid = @productoid, servicioid = @servicioid, bonoid = @bonoid, itemName = @itemname, TotalBase = COALESCE(@totalbase, 0) WHERE facturalineaid = @facturalineaid";
			
			using(var cmd = DatabaseObj.Current.GetSqlStringCommand(commandStr))
			{
				// Parameters are bound by name, so the key used in the WHERE clause can be added
				// first even though it appears last in the SQL.
				DatabaseObj.Current.AddParameter(cmd, "@facturalineaid", DbType.Int32, 0,ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current,obj.FacturaLineaID);
				DatabaseObj.Current.AddParameter(cmd, "@facturaid", DbType.Int32, 0,ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current,obj.FacturaID);
				DatabaseObj.Current.AddParameter(cmd, "@ticketlineaid", DbType.Int32, 0,ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current,obj.TicketLineaID);
				DatabaseObj.Current.AddParameter(cmd, "@cantidad", DbType.Int32, 0,ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current,obj.Cantidad);
				DatabaseObj.Current.AddParameter(cmd, "@bonificacion", DbType.Int32, 0,ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current,obj.Bonificacion);
				DatabaseObj.Current.AddParameter(cmd, "@descuento", DbType.Double, 0,ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current,obj.Descuento);
				DatabaseObj.Current.AddParameter(cmd, "@totallinea", DbType.Currency, 0,ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current,obj.TotalLinea);
				DatabaseObj.Current.AddParameter(cmd, "@totalimpuesto", DbType.Currency, 0,ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current,obj.TotalImpuesto);
				DatabaseObj.Current.AddParameter(cmd, "@porcimpuesto", DbType.Double, 0,ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current,obj.PorcImpuesto);
				DatabaseObj.Current.AddParameter(cmd, "@pu", DbType.Currency, 0,ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current,obj.PU);
				// Same null handling as in Insert, so an update that removes a link stores NULL
				// and does not keep the old ID.
				DatabaseObj.Current.AddParameter(cmd, "@productoid", DbType.Int64, 0,ParameterDirection.Input, true, 19, 0, null, DataRowVersion.Current,obj.ProductoID.HasValue ? obj.ProductoID : (object) DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@servicioid", DbType.Int64, 0,ParameterDirection.Input, true, 19, 0, null, DataRowVersion.Current,obj.ServicioID.HasValue ? obj.ServicioID : (object) DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@bonoid", DbType.Int64, 0,ParameterDirection.Input, true, 19, 0, null, DataRowVersion.Current,obj.BonoID.HasValue ? obj.BonoID : (object) DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@itemname", DbType.String, 100,ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current,obj.ItemName);
				DatabaseObj.Current.AddParameter(cmd, "@totalbase", DbType.Currency, 0,ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current,obj.TotalBase);
				
				// execute the query and make sure it succeeded
				if (DatabaseObj.Current.ExecuteNonQuery(cmd) != 1)
				{
					throw new DBConcurrencyException();
				}
			}
		}


		/// <summary>
		/// Removes one invoice line by its FacturaLineaID, leaving the invoice header and any other
		/// lines untouched.
		/// </summary>
		public static void Delete(FacturaLineaRowKey objKey)
		{
			const string commandStr = "DELETE FROM FacturaLinea WHERE FacturaLineaid = @facturalineaid";
			
			using(var cmd = DatabaseObj.Current.GetSqlStringCommand(commandStr))
			{
				DatabaseObj.Current.AddInParameter(cmd, "@facturalineaid", DbType.Int32, objKey.FacturaLineaID);
				// A count other than 1, such as 0 when the ID is not found, is reported as a
				// DBConcurrencyException.
				if (DatabaseObj.Current.ExecuteNonQuery(cmd) != 1)
				{
					throw new DBConcurrencyException();
				}
			}
		}
	}
}
