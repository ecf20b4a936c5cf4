/*
 * Maps rows of the Item table, each holding nullable references to a product, a service and a
 * voucher, to ItemRow objects and back. Unlike the other row classes, the key here is 64-bit and
 * is chosen by the caller: Insert writes obj.ItemID as given and reads nothing back. Get and
 * GetList pass reader rows to Read by ordinal. Update and Delete demand exactly one affected row.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using ixsaNex.Pridabex.Biz.Data;
using ixsaNex.Pridabex.Data.Entities;
namespace ixsaNex.Pridabex.DalCompact
{
	///<summary>
	///	Class		: ItemRowDAL.
	///	Description	: This Class implements the Data Access Layer functions to manage the entity Item.
	///</summary>
  	internal class ItemRowDAL
	{
		///<summary>Read record from Reader and fills up the entity object</summary>
		public static void Read( ItemRow obj, IDataRecord dr)
		{
			// All three references may be NULL independently; this code does not require exactly
			// one of them to be set.
			obj.ItemID = dr.GetInt64(0);
			if (!dr.IsDBNull(1))
				obj.ProductoID = dr.GetInt64(1);
			else
				obj.ProductoID = null;
			if (!dr.IsDBNull(2))
				obj.ServicioID = dr.GetInt64(2);
			else
				obj.ServicioID = null;
			if (!dr.IsDBNull(3))
				obj.BonoID = dr.GetInt64(3);
			else
				obj.BonoID = null;
		}

		/// <summary>
		/// The key parameter is Int64 to match ItemID; a missing row raises ArgumentException and
		/// obj stays unchanged.
		/// </summary>
		public static void Get(ItemRowKey objKey, ItemRow obj)
		{
			string sPSQL = "SELECT itemID, productoID, servicioID, bonoID " + 
				"FROM Item WHERE " +
				"(itemID = @itemID)";
			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sPSQL))
			{
				DatabaseObj.Current.AddInParameter(dbCommand, "@itemid", DbType.Int64, objKey.ItemID);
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
		/// No ORDER BY, so items arrive in table order and are appended to the caller's list
		/// without clearing it.
		/// </summary>
		public static void GetList(IList collection)
		{
			string sPSQL = "SELECT itemID, productoID, servicioID, bonoID " +  
				"FROM Item";
			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sPSQL))
			{
				using(IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCommand))
				{
					while (dr.Read())
					{
						ItemRow obj = new ItemRow();
						Read(obj, dr);
						collection.Add(obj);
					}
				}
			}
		}

		public static void Insert(ItemRow obj)
		{
			string text;
			// itemid is supplied explicitly, so the caller must set ItemID before calling;
			// COALESCE turns it into 0 only if the parameter value is null, and each unset
			// reference is stored as NULL.
			text = "INSERT INTO Item " +
				"(itemid, productoid, servicioid, bonoid) VALUES " +
				"(COALESCE(@itemid, '0'), @productoid, @servicioid, @bonoid)";
			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(text))
			{
				DatabaseObj.Current.AddParameter(dbCommand, "@itemid", DbType.Int64, 0, ParameterDirection.Input, true, 19, 0, null, DataRowVersion.Current, obj.ItemID);
				DatabaseObj.Current.AddParameter(dbCommand, "@productoid", DbType.Int64, 0, ParameterDirection.Input, true, 19, 0, null, DataRowVersion.Current, obj.ProductoID.HasValue ? ((object)obj.ProductoID) : System.DBNull.Value);
				DatabaseObj.Current.AddParameter(dbCommand, "@servicioid", DbType.Int64, 0, ParameterDirection.Input, true, 19, 0, null, DataRowVersion.Current, obj.ServicioID.HasValue ? ((object)obj.ServicioID) : System.DBNull.Value);
				DatabaseObj.Current.AddParameter(dbCommand, "@bonoid", DbType.Int64, 0, ParameterDirection.Input, true, 19, 0, null, DataRowVersion.Current, obj.BonoID.HasValue ? ((object)obj.BonoID) : System.DBNull.Value);
				// The affected-row count is not checked here, unlike Update and Delete, and obj is
				// left as it was.
				DatabaseObj.Current.ExecuteNonQuery(dbCommand);
			}
		}

		public static void Update(ItemRow obj)
		{
			string text;
			text="UPDATE Item SET " +
				"productoid = @productoid, servicioid = @servicioid, bonoid = @bonoid " + 
				"WHERE (itemid = @itemid)";
			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(text))
			{
				DatabaseObj.Current.AddParameter(dbCommand, "@itemid", DbType.Int64, 0, ParameterDirection.Input, true, 19, 0, null, DataRowVersion.Current, obj.ItemID);
				DatabaseObj.Current.AddParameter(dbCommand, "@productoid", DbType.Int64, 0, ParameterDirection.Input, true, 19, 0, null, DataRowVersion.Current, obj.ProductoID.HasValue ? ((object)obj.ProductoID) : System.DBNull.Value);
				DatabaseObj.Current.AddParameter(dbCommand, "@servicioid", DbType.Int64, 0, ParameterDirection.Input, true, 19, 0, null, DataRowVersion.Current, obj.ServicioID.HasValue ? ((object)obj.ServicioID) : System.DBNull.Value);
				DatabaseObj.Current.AddParameter(dbCommand, "@bonoid", DbType.Int64, 0, ParameterDirection.Input, true, 19, 0, null, DataRowVersion.Current, obj.BonoID.HasValue ? ((object)obj.BonoID) : System.DBNull.Value);
				// Zero affected rows means no item has this ItemID, and that is raised as
				// DBConcurrencyException.
				if (DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1)
					throw new DBConcurrencyException();
			}
		}

		public static void Delete(ItemRowKey objKey)
		{
			string strSQL;
			strSQL = "DELETE FROM Item WHERE " +
				"(itemid = @itemid)";
			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(strSQL))
			{
				DatabaseObj.Current.AddInParameter(dbCommand, "@itemid", DbType.Int64, objKey.ItemID);
				// A missing ItemID affects zero rows and therefore throws DBConcurrencyException
				// as well.
				if (DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1)
					throw new DBConcurrencyException();
			}
		}
	}
}
