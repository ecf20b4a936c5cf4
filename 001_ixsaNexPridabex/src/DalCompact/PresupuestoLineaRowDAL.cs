/*
 * Maps the PresupuestoLinea table, the lines of a quote, to PresupuestoLineaRow objects through
 * the shared DatabaseObj.Current database. Each line points at its header through PresupuestoID
 * and may reference a product, a service and a voucher through three optional Int64 columns. Get
 * reads one line by key and passes the reader to Read, which depends on the SELECT column order.
 * Insert lets the database assign the key and reads back the identity it generated, so a line
 * attached to a header that was just created needs the PresupuestoID that PresupuestoRowDAL.Insert
 * wrote back. Update and Delete act on one line by key and raise DBConcurrencyException unless
 * exactly one row was affected.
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
	

	internal class PresupuestoLineaRowDAL
	{	
		/// <summary>
		/// Copies the reader's current row into obj; ordinals 0 to 11 follow Get's SELECT list, so
		/// a column added to or moved in that list must be matched here.
		/// </summary>
		public static void Read(PresupuestoLineaRow obj, IDataRecord dr)
		{
				// Ordinals 0 to 8 use typed getters with no null check, so those columns are
				// expected never to hold NULL.
				obj.PresupuestoLineaID = dr.GetInt32(0);
				obj.PresupuestoID = dr.GetInt32(1);
				obj.Cantidad = dr.GetInt32(2);
				// Bonificacion is an integer count like Cantidad, while Descuento and PorcImpuesto
				// below are doubles and the money columns are decimals.
				obj.Bonificacion = dr.GetInt32(3);
				obj.Descuento = dr.GetDouble(4);
				obj.TotalLinea = dr.GetDecimal(5);
				obj.TotalImpuesto = dr.GetDecimal(6);
				obj.PorcImpuesto = dr.GetDouble(7);
				obj.Pvp = dr.GetDecimal(8);
				// The three references are optional; each NULL column becomes null on its nullable
				// Int64 property.
				obj.ProductoID = dr.IsDBNull ( 9 ) ? (System.Int64?) null : dr.GetInt64 ( 9 );
				obj.ServicioID = dr.IsDBNull ( 10 ) ? (System.Int64?) null : dr.GetInt64 ( 10 );
				obj.BonoID = dr.IsDBNull ( 11 ) ? (System.Int64?) null : dr.GetInt64 ( 11 );
		}

		/// <summary>
		/// Loads the line with objKey.PresupuestoLineaID into obj and throws ArgumentException when
		/// no line has that key, leaving obj unchanged.
		/// </summary>
		public static void Get(PresupuestoLineaRowKey objKey, PresupuestoLineaRow obj)
		{
			string sqlCommand = "SELECT presupuestoLineaID, presupuestoID, cantidad, bonificacion, descuento, totalLinea, totalImpuesto, porcImpuesto, pvp, productoID, servicioID, bonoID FROM PresupuestoLinea WHERE presupuestoLineaID = @presupuestoLineaID";
				using(DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlCommand))
			{		    	
			    	DatabaseObj.Current.AddInParameter(dbCommand, "@presupuestolineaid", DbType.Int32, objKey.PresupuestoLineaID);
			    	
				using(IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCommand))			
				{
				if (dr.Read())
				{				
				// Only the first returned row is copied into obj.
				PresupuestoLineaRowDAL.Read(obj, dr);
				}
				else 
						throw new System.ArgumentException();
				}
			}				
		}
		
		/// <summary>
		/// Adds a new line; presupuestoLineaID is omitted from the INSERT so the database assigns
		/// it, and obj.PresupuestoLineaID is filled in afterwards.
		/// </summary>
		public static void Insert(PresupuestoLineaRow obj)
		{
			// COALESCE turns a NULL quantity, bonus, discount, total, tax, rate or price into
			// zero, while presupuestoid and the three references get no default and are stored as
			// sent.
			string sqlCommand = "INSERT INTO PresupuestoLinea (presupuestoid, cantidad, bonificacion, descuento, totallinea, totalimpuesto, porcimpuesto, pvp, productoid, servicioid, bonoid) VALUES (@presupuestoid, COALESCE(@cantidad, '0'), COALESCE(@bonificacion, '0'), COALESCE(@descuento, '0'), COALESCE(@totallinea, '0'), COALESCE(@totalimpuesto, '0'), COALESCE(@porcimpuesto, '0'), COALESCE(@pvp, '0'), @productoid, @servicioid, @bonoid)";

			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlCommand))
			{
			// PresupuestoID is sent as it stands, so it must already name the header this line
			// belongs to.
			DatabaseObj.Current.AddParameter(dbCommand, "@presupuestoid", DbType.Int32, 0, System.Data.ParameterDirection.Input, true, (Byte)10, (Byte)0, null, DataRowVersion.Current, obj.PresupuestoID);
			DatabaseObj.Current.AddParameter(dbCommand, "@cantidad", DbType.Int32, 0, System.Data.ParameterDirection.Input, true, (Byte)10, (Byte)0, null, DataRowVersion.Current, obj.Cantidad);
			DatabaseObj.Current.AddParameter(dbCommand, "@bonificacion", DbType.Int32, 0, System.Data.ParameterDirection.Input, true, (Byte)10, (Byte)0, null, DataRowVersion.Current, obj.Bonificacion);
			DatabaseObj.Current.AddParameter(dbCommand, "@descuento", DbType.Double, 0, System.Data.ParameterDirection.Input, true, (Byte)38, (Byte)0, null, DataRowVersion.Current, obj.Descuento);
			// Money parameters use Currency with scale 4, keeping values such as 25.5000 to four
			// decimal places.
			DatabaseObj.Current.AddParameter(dbCommand, "@totallinea", DbType.Currency, 0, System.Data.ParameterDirection.Input, true, (Byte)19, (Byte)4, null, DataRowVersion.Current, obj.TotalLinea);
			DatabaseObj.Current.AddParameter(dbCommand, "@totalimpuesto", DbType.Currency, 0, System.Data.ParameterDirection.Input, true, (Byte)19, (Byte)4, null, DataRowVersion.Current, obj.TotalImpuesto);
			DatabaseObj.Current.AddParameter(dbCommand, "@porcimpuesto", DbType.Double, 0, System.Data.ParameterDirection.Input, true, (Byte)38, (Byte)0, null, DataRowVersion.Current, obj.PorcImpuesto);
			DatabaseObj.Current.AddParameter(dbCommand, "@pvp", DbType.Currency, 0, System.Data.ParameterDirection.Input, true, (Byte)19, (Byte)4, null, DataRowVersion.Current, obj.Pvp);
			// Each missing reference is sent as DBNull; a line with only ServicioID set stores
			// NULL in productoid and bonoid.
			DatabaseObj.Current.AddParameter(dbCommand, "@productoid", DbType.Int64, 0, System.Data.ParameterDirection.Input, true, (Byte)19, (Byte)0, null, DataRowVersion.Current, obj.ProductoID.HasValue ? (object)obj.ProductoID : System.DBNull.Value);
			DatabaseObj.Current.AddParameter(dbCommand, "@servicioid", DbType.Int64, 0, System.Data.ParameterDirection.Input, true, (Byte)19, (Byte)0, null, DataRowVersion.Current, obj.ServicioID.HasValue ? (object)obj.ServicioID : System.DBNull.Value);
			DatabaseObj.Current.AddParameter(dbCommand, "@bonoid", DbType.Int64, 0, System.Data.ParameterDirection.Input, true, (Byte)19, (Byte)0, null, DataRowVersion.Current, obj.BonoID.HasValue ? (object)obj.BonoID : System.DBNull.Value);
			int result;
			// Both commands share the scope's connection, so @@IDENTITY is this insert's key.
			using (TransactionScope scope = new TransactionScope())
			{
				result = DatabaseObj.Current.ExecuteNonQuery(dbCommand);
				
				// Takes the identity this insert generated as the new key.
				result = Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(System.Data.CommandType.Text, "SELECT @@IDENTITY"));
				scope.Complete();
			}
			obj.PresupuestoLineaID = result;
			}
		}
		
		/// <summary>
		/// Overwrites every column of the line with obj.PresupuestoLineaID, including
		/// presupuestoid, so changing PresupuestoID moves the line to another header.
		/// </summary>
		public static void Update(PresupuestoLineaRow obj)
		{
			string sqlCommand = "UPDATE PresupuestoLinea SET presupuestoid = @presupuestoid, cantidad = COALESCE(@cantidad,'0'), bonificacion = COALESCE(@bonificacion,'0'), descuento = COALESCE(@descuento,'0'), totallinea = COALESCE(@totallinea,'0'), totalimpuesto = COALESCE(@totalimpuesto,'0'), porcimpuesto = COALESCE(@porcimpuesto,'0'), pvp = COALESCE(@pvp,'0'), productoid = @productoid, servicioid = @servicioid, bonoid = @bonoid WHERE presupuestolineaid = @presupuestolineaid";
			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlCommand))
			{
			// This parameter selects the row; all the others carry the new values.
			DatabaseObj.Current.AddParameter(dbCommand, "@presupuestolineaid", DbType.Int32, 0, System.Data.ParameterDirection.Input, true, (Byte)10, (Byte)0, null, DataRowVersion.Current, obj.PresupuestoLineaID);
			DatabaseObj.Current.AddParameter(dbCommand, "@presupuestoid", DbType.Int32, 0, System.Data.ParameterDirection.Input, true, (Byte)10, (Byte)0, null, DataRowVersion.Current, obj.PresupuestoID);
			DatabaseObj.Current.AddParameter(dbCommand, "@cantidad", DbType.Int32, 0, System.Data.ParameterDirection.Input, true, (Byte)10, (Byte)0, null, DataRowVersion.Current, obj.Cantidad);
			DatabaseObj.Current.AddParameter(dbCommand, "@bonificacion", DbType.Int32, 0, System.Data.ParameterDirection.Input, true, (Byte)10, (Byte)0, null, DataRowVersion.Current, obj.Bonificacion);
			DatabaseObj.Current.AddParameter(dbCommand, "@descuento", DbType.Double, 0, System.Data.ParameterDirection.Input, true, (Byte)38, (Byte)0, null, DataRowVersion.Current, obj.Descuento);
			DatabaseObj.Current.AddParameter(dbCommand, "@totallinea", DbType.Currency, 0, System.Data.ParameterDirection.Input, true, (Byte)19, (Byte)4, null, DataRowVersion.Current, obj.TotalLinea);
			DatabaseObj.Current.AddParameter(dbCommand, "@totalimpuesto", DbType.Currency, 0, System.Data.ParameterDirection.Input, true, (Byte)19, (Byte)4, null, DataRowVersion.Current, obj.TotalImpuesto);
			DatabaseObj.Current.AddParameter(dbCommand, "@porcimpuesto", DbType.Double, 0, System.Data.ParameterDirection.Input, true, (Byte)38, (Byte)0, null, DataRowVersion.Current, obj.PorcImpuesto);
			DatabaseObj.Current.AddParameter(dbCommand, "@pvp", DbType.Currency, 0, System.Data.ParameterDirection.Input, true, (Byte)19, (Byte)4, null, DataRowVersion.Current, obj.Pvp);
			DatabaseObj.Current.AddParameter(dbCommand, "@productoid", DbType.Int64, 0, System.Data.ParameterDirection.Input, true, (Byte)19, (Byte)0, null, DataRowVersion.Current, obj.ProductoID.HasValue ? (object)obj.ProductoID : System.DBNull.Value);
			DatabaseObj.Current.AddParameter(dbCommand, "@servicioid", DbType.Int64, 0, System.Data.ParameterDirection.Input, true, (Byte)19, (Byte)0, null, DataRowVersion.Current, obj.ServicioID.HasValue ? (object)obj.ServicioID : System.DBNull.Value);
			DatabaseObj.Current.AddParameter(dbCommand, "@bonoid", DbType.Int64, 0, System.Data.ParameterDirection.Input, true, (Byte)19, (Byte)0, null, DataRowVersion.Current, obj.BonoID.HasValue ? (object)obj.BonoID : System.DBNull.Value);
				// An affected count of 0 means no line had this key, for example because it was
				// deleted after being read.
				if (DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1)
			{
					throw new DBConcurrencyException();
			}
			}			
		}
		
		/// <summary>
		/// Removes one line by key; the header and the other lines are not touched.
		/// </summary>
		public static void Delete(PresupuestoLineaRowKey objKey)
		{
			string sqlCommand = "DELETE FROM PresupuestoLinea WHERE presupuestolineaid = @presupuestolineaid";
			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlCommand))
			{
			    DatabaseObj.Current.AddInParameter(dbCommand, "@presupuestolineaid", DbType.Int32, objKey.PresupuestoLineaID);
			// Zero affected rows means the key did not exist, which is reported as
			// DBConcurrencyException.
			if (DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1)
			{
				throw new DBConcurrencyException(); 
			}	
			}
		}	
		
	} // End of DAL Class
	

} // end of namespace
	
#pragma warning restore 1591
