/*
 * Maps rows of the ProductosServicio table, which pairs a service with a product and an optional
 * dose, to ProductosServicioRow objects and back. Every method builds parameterized SQL through
 * the shared DatabaseObj.Current instance. Get and GetList pass each reader row to Read, so the
 * column order in their SELECT lists must match the ordinals Read uses. Insert returns the new key
 * by writing it into the object. Update and Delete treat anything other than exactly one affected
 * row as a concurrency failure.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Transactions;
using ixsaNex.Pridabex.Biz.Data;
using ixsaNex.Pridabex.Data.Entities;
namespace ixsaNex.Pridabex.DalCompact
{
	///<summary>
	///	Class		: ProductosServicioRowDAL.
	///	Description	: This Class implements the Data Access Layer functions to manage the entity Productos Servicio.
	///</summary>
  	internal class ProductosServicioRowDAL
	{

		///<summary>Read record from Reader and fills up the entity object</summary>
		public static void Read( ProductosServicioRow obj, IDataRecord dr)
		{
			obj.ProductosServicioID = dr.GetInt32(0);
			obj.ServicioID = dr.GetInt64(1);
			obj.ProductoID = dr.GetInt64(2);
			// The dose is the only nullable column read here, and a database NULL becomes a null
			// ConsumoDosis rather than 0.
			if (!dr.IsDBNull(3))
				obj.ConsumoDosis = dr.GetDouble(3);
			else
				obj.ConsumoDosis = null;
		}

		/// <summary>
		/// Fills the caller's object in place instead of returning one; a key that matches no row
		/// raises ArgumentException and leaves obj untouched, because Read is never called.
		/// </summary>
		public static void Get(ProductosServicioRowKey objKey, ProductosServicioRow obj)
		{
			string sPSQL = "SELECT productosServicioID, servicioID, productoID, consumoDosis " + 
				"FROM ProductosServicio WHERE " +
				"(productosServicioID = @productosServicioID)";
			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sPSQL))
			{
				DatabaseObj.Current.AddInParameter(dbCommand, "@productosservicioid", DbType.Int32, objKey.ProductosServicioID);
				using(IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCommand))
				{
					if (dr.Read())
						Read(obj, dr);
					else
						throw new ArgumentException();
				}
			}
		}

		/// <summary>
		/// Appends to the given list without clearing it, in whatever order the table returns,
		/// since this query has no ORDER BY; an empty table leaves the list as it was.
		/// </summary>
		public static void GetList(IList collection)
		{
			string sPSQL = "SELECT productosServicioID, servicioID, productoID, consumoDosis " +  
				"FROM ProductosServicio";
			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sPSQL))
			{
				using(IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCommand))
				{
					while (dr.Read())
					{
						ProductosServicioRow obj = new ProductosServicioRow();
						Read(obj, dr);
						collection.Add(obj);
					}
				}
			}
		}

		public static void Insert(ProductosServicioRow obj)
		{
			int result;string text;
			// The key column is left out so the database assigns it; a null service or product id
			// falls back to 0 through COALESCE, while a null dose is stored as NULL.
			text = "INSERT INTO ProductosServicio " +
				"(servicioid, productoid, consumodosis) " +
				"VALUES " +
				"(COALESCE(@servicioid, '0'), COALESCE(@productoid, '0'), @consumodosis)";
			// Both commands share the scope's connection, so @@IDENTITY is this insert's key.
			using (TransactionScope scope = new TransactionScope())
			{
				using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(text))
				{
					DatabaseObj.Current.AddParameter(dbCommand, "@servicioid", DbType.Int64, 0, ParameterDirection.Input, true, 19, 0, null, DataRowVersion.Current, obj.ServicioID);
					DatabaseObj.Current.AddParameter(dbCommand, "@productoid", DbType.Int64, 0, ParameterDirection.Input, true, 19, 0, null, DataRowVersion.Current, obj.ProductoID);
					DatabaseObj.Current.AddParameter(dbCommand, "@consumodosis", DbType.Double, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.ConsumoDosis.HasValue ? ((object)obj.ConsumoDosis) : System.DBNull.Value);
					result=DatabaseObj.Current.ExecuteNonQuery(dbCommand);
				}
				// The new key is taken as the identity this insert generated.
				result = Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(CommandType.Text, "SELECT @@IDENTITY"));
				scope.Complete();
			}
			obj.ProductosServicioID = result;
		}

		public static void Update(ProductosServicioRow obj)
		{
			string text;
			text="UPDATE ProductosServicio SET " +
				"servicioid = COALESCE(@servicioid,'0'), productoid = COALESCE(@productoid,'0'), consumodosis = @consumodosis " + 
				"WHERE (productosservicioid = @productosservicioid)";
			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(text))
			{
				DatabaseObj.Current.AddParameter(dbCommand, "@productosservicioid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.ProductosServicioID);
				DatabaseObj.Current.AddParameter(dbCommand, "@servicioid", DbType.Int64, 0, ParameterDirection.Input, true, 19, 0, null, DataRowVersion.Current, obj.ServicioID);
				DatabaseObj.Current.AddParameter(dbCommand, "@productoid", DbType.Int64, 0, ParameterDirection.Input, true, 19, 0, null, DataRowVersion.Current, obj.ProductoID);
				DatabaseObj.Current.AddParameter(dbCommand, "@consumodosis", DbType.Double, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.ConsumoDosis.HasValue ? ((object)obj.ConsumoDosis) : System.DBNull.Value);
				// Zero affected rows means no row had this ProductosServicioID, for example
				// because it was deleted in the meantime, and that case is raised as
				// DBConcurrencyException instead of passing silently.
				if (DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1)
					throw new DBConcurrencyException();
			}
		}

		public static void Delete(ProductosServicioRowKey objKey)
		{
			string strSQL;
			strSQL = "DELETE FROM ProductosServicio WHERE " +
				"(productosservicioid = @productosservicioid)";
			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(strSQL))
			{
				// The key alone selects the row to delete, so a missing key also ends in
				// DBConcurrencyException.
				DatabaseObj.Current.AddInParameter(dbCommand, "@productosservicioid", DbType.Int32, objKey.ProductosServicioID);
				if (DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1)
					throw new DBConcurrencyException();
			}
		}
	}
}
