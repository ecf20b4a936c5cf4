/*
 * Maps one table of campaign records to CampaignRow objects through static calls on
 * DatabaseObj.Current, with SQL text and typed parameters. Read is the shared step that copies one
 * result row into an object; Get and GetList both depend on it, so their SELECT lists must keep
 * its column order. Insert writes a row and then reads the generated CampaignID back into the
 * object. Update and Delete act on a single row by CampaignID and throw DBConcurrencyException
 * unless exactly one row was changed.
 */
using System;
using System.Collections;
using System.Data;
using System.Transactions;

using ixsaNex.Pridabex.Biz.Data;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.DalCompact
{
	/// <summary>
	/// Raw data access (DAL) class for CampaignRow
	/// </summary>
	internal class CampaignRowDAL
	{
		
		#region Data Retrieval Methods 
		/// <summary>
		/// Reads fields by position, so ordinals 0 to 10 must match the column order in the SELECT
		/// statements of Get and GetList. Nullable columns are checked with IsDBNull first and set
		/// to null, while ordinals 0, 1 and 7 are read directly, so a NULL there would make the
		/// typed getter throw.
		/// </summary>
		public static void Read(CampaignRow obj, IDataRecord dr) 
		{ 
                      
			obj.CampaignID = dr.GetInt32(0);
			obj.Nombre = dr.GetString(1);
			if (!dr.IsDBNull(2)) { obj.Descripcion = dr.GetString(2); } else { obj.Descripcion = null; }
			// The column is read as Int16, the same type the Insert and Update parameters use for
			// medioid; a different stored type would fail at GetInt16.
			if (!dr.IsDBNull(3)) { obj.MedioID = dr.GetInt16(3); } else { obj.MedioID = null; }
			if (!dr.IsDBNull(4)) { obj.PlantillaID = dr.GetInt32(4); } else { obj.PlantillaID = null; }
			if (!dr.IsDBNull(5)) { obj.PlantillaXML = dr.GetString(5); } else { obj.PlantillaXML = null; }
			if (!dr.IsDBNull(6)) { obj.CampaignEstadoID = dr.GetInt16(6); } else { obj.CampaignEstadoID = null; }
			obj.Fechacreacion = dr.GetDateTime(7);
			if (!dr.IsDBNull(8)) { obj.Fechaejecucion = dr.GetDateTime(8); } else { obj.Fechaejecucion = null; }
			if (!dr.IsDBNull(9)) { obj.Fechafinalizacion = dr.GetDateTime(9); } else { obj.Fechafinalizacion = null; }
			if (!dr.IsDBNull(10)) { obj.MachineID = dr.GetString(10); } else { obj.MachineID = null; }
		}
		

		/// <summary>
		/// Fills the caller's object in place rather than returning a new one. The key supplies
		/// only CampaignID.
		/// </summary>
		public static void Get(CampaignRowKey objKey, CampaignRow obj)
		{
			string sql = @"SELECT campaignID, nombre, descripcion, medioID, plantillaID, plantillaXML, campaignEstadoID, fechacreacion, fechaejecucion, fechafinalizacion, MachineID FROM Campaign WHERE campaignID = @campaignID";
			using (System.Data.Common.DbCommand cm = DatabaseObj.Current.GetSqlStringCommand(sql))
			{
					
					DatabaseObj.Current.AddInParameter(cm, "@campaignid", DbType.Int32, objKey.CampaignID);
		
					using (IDataReader dr = DatabaseObj.Current.ExecuteReader(cm))
					{
					 				
						// Only the first row is read, because the WHERE clause matches on the
						// single CampaignID.
						if (dr.Read())
						{

							Read(obj, dr);
							
						} 
						else 
						{
							// A missing campaign is reported as ArgumentException with no message,
							// so callers tell "not found" apart from database errors by exception
							// type.
							throw new ArgumentException();
						}
					}
			}
		}
		
		/// <summary>
		/// Adds to the caller's collection without clearing it first, so items already in it stay
		/// there; an empty table leaves the collection unchanged. The statement has no ORDER BY, so
		/// the order of the added rows is whatever the database returns.
		/// </summary>
		public static void GetList(IList collection)
		{
			string sql = @"SELECT campaignID, nombre, descripcion, medioID, plantillaID, plantillaXML, campaignEstadoID, fechacreacion, fechaejecucion, fechafinalizacion, MachineID FROM Campaign";
			using (System.Data.Common.DbCommand cm = DatabaseObj.Current.GetSqlStringCommand(sql))
			{
					
				using (IDataReader dr = DatabaseObj.Current.ExecuteReader(cm))
				{
					while (dr.Read())
					{
						// A new object per row is needed, because Read overwrites every field and
						// a single reused instance would fill the list with the same final row.
						CampaignRow obj = new CampaignRow();	
						Read(obj, dr);
						collection.Add(obj);

					}
				}
			}
		}
		
		#endregion 

		#region Data Insertion Methods 
		
		/// <summary>
		/// The object comes in without a CampaignID and leaves with one, which the caller can then
		/// use as a key for Get, Update or Delete.
		/// </summary>
		public static void Insert(CampaignRow obj) 
		{		
			string sql = @"INSERT INTO Campaign (nombre, descripcion, medioid, plantillaid, plantillaxml, campaignestadoid, fechacreacion, fechaejecucion, fechafinalizacion, machineid) VALUES (COALESCE(@nombre, ''), @descripcion, @medioid, @plantillaid, @plantillaxml, @campaignestadoid, COALESCE(@fechacreacion, ''), @fechaejecucion, @fechafinalizacion, @machineid)";

			using (System.Data.Common.DbCommand cm = DatabaseObj.Current.GetSqlStringCommand(sql))
			{
					
				DatabaseObj.Current.AddParameter(cm, "@nombre", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Nombre);
				// A null reference is turned into DBNull.Value, because ADO.NET sends a parameter
				// whose value is null as having no value rather than as SQL NULL. The same pattern
				// repeats for every nullable field.
				DatabaseObj.Current.AddParameter(cm, "@descripcion", DbType.String, 500, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (obj.Descripcion == null)? (object) DBNull.Value : (object) obj.Descripcion);
				// Precision 5 covers the 5 digits of the largest Int16 (32767), and the precision 10
				// used for Int32 parameters covers the 10 digits of 2147483647.
				DatabaseObj.Current.AddParameter(cm, "@medioid", DbType.Int16, 0, ParameterDirection.Input, true, 5, 0, null, DataRowVersion.Current, (obj.MedioID == null)? (object) DBNull.Value : (object) obj.MedioID);
				DatabaseObj.Current.AddParameter(cm, "@plantillaid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, (obj.PlantillaID == null)? (object) DBNull.Value : (object) obj.PlantillaID);
				DatabaseObj.Current.AddParameter(cm, "@plantillaxml", DbType.String, 1073741823, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (obj.PlantillaXML == null)? (object) DBNull.Value : (object) obj.PlantillaXML);
				DatabaseObj.Current.AddParameter(cm, "@campaignestadoid", DbType.Int16, 0, ParameterDirection.Input, true, 5, 0, null, DataRowVersion.Current, (obj.CampaignEstadoID == null)? (object) DBNull.Value : (object) obj.CampaignEstadoID);
				DatabaseObj.Current.AddParameter(cm, "@fechacreacion", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Fechacreacion);
				DatabaseObj.Current.AddParameter(cm, "@fechaejecucion", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (obj.Fechaejecucion == null)? (object) DBNull.Value : (object) obj.Fechaejecucion);
				DatabaseObj.Current.AddParameter(cm, "@fechafinalizacion", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (obj.Fechafinalizacion == null)? (object) DBNull.Value : (object) obj.Fechafinalizacion);
				DatabaseObj.Current.AddParameter(cm, "@machineid", DbType.String, 150, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (obj.MachineID == null)? (object) DBNull.Value : (object) obj.MachineID);
		
				int result;
				// Both commands share the scope's connection, so @@IDENTITY is this insert's key.
				using (TransactionScope scope = new TransactionScope())
				{
					// The affected-row count is kept only until the next line overwrites it, so a zero-row
					// insert is not detected here.
					result = DatabaseObj.Current.ExecuteNonQuery(cm);
			
					// The new number is taken as the identity the insert generated.
					result = Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(CommandType.Text, "SELECT @@IDENTITY"));
					scope.Complete();
				}
				obj.CampaignID = result;
			}
		}
		
		#endregion
		
		#region Data Updating Methods

		/// <summary>
		/// Every column is overwritten from the object, so a caller that changes one field must
		/// first load the full row, for example with Get, or the other columns will be replaced by
		/// whatever the object holds.
		/// </summary>
		public static void Update(CampaignRow obj) 
		{
			string sql = @"UPDATE Campaign SET nombre = COALESCE(@nombre,''), descripcion = @descripcion, medioid = @medioid, plantillaid = @plantillaid, plantillaxml = @plantillaxml, campaignestadoid = @campaignestadoid, fechacreacion = COALESCE(@fechacreacion,'0'), fechaejecucion = @fechaejecucion, fechafinalizacion = @fechafinalizacion, machineid = @machineid WHERE campaignid = @campaignid";
			using (System.Data.Common.DbCommand cm = DatabaseObj.Current.GetSqlStringCommand(sql))
			{
					
					// The key parameter is added first, although SQL parameters are matched by
					// name here, not by order.
					DatabaseObj.Current.AddParameter(cm, "@campaignid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.CampaignID);
					DatabaseObj.Current.AddParameter(cm, "@nombre", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Nombre);
					DatabaseObj.Current.AddParameter(cm, "@descripcion", DbType.String, 500, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (obj.Descripcion == null)? (object) DBNull.Value : (object) obj.Descripcion);
					DatabaseObj.Current.AddParameter(cm, "@medioid", DbType.Int16, 0, ParameterDirection.Input, true, 5, 0, null, DataRowVersion.Current, (obj.MedioID == null)? (object) DBNull.Value : (object) obj.MedioID);
					DatabaseObj.Current.AddParameter(cm, "@plantillaid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, (obj.PlantillaID == null)? (object) DBNull.Value : (object) obj.PlantillaID);
					DatabaseObj.Current.AddParameter(cm, "@plantillaxml", DbType.String, 1073741823, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (obj.PlantillaXML == null)? (object) DBNull.Value : (object) obj.PlantillaXML);
					DatabaseObj.Current.AddParameter(cm, "@campaignestadoid", DbType.Int16, 0, ParameterDirection.Input, true, 5, 0, null, DataRowVersion.Current, (obj.CampaignEstadoID == null)? (object) DBNull.Value : (object) obj.CampaignEstadoID);
					DatabaseObj.Current.AddParameter(cm, "@fechacreacion", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Fechacreacion);
					DatabaseObj.Current.AddParameter(cm, "@fechaejecucion", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (obj.Fechaejecucion == null)? (object) DBNull.Value : (object) obj.Fechaejecucion);
					DatabaseObj.Current.AddParameter(cm, "@fechafinalizacion", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (obj.Fechafinalizacion == null)? (object) DBNull.Value : (object) obj.Fechafinalizacion);
					DatabaseObj.Current.AddParameter(cm, "@machineid", DbType.String, 150, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (obj.MachineID == null)? (object) DBNull.Value : (object) obj.MachineID);
		
					int result = DatabaseObj.Current.ExecuteNonQuery(cm);
					// A count of 0 means no row had this CampaignID, for example because it was
					// deleted after being read, and it surfaces as DBConcurrencyException. This
					// matches how Delete reports a failure.
					if (result != 1) throw new DBConcurrencyException();
			}
		}
		
		#endregion
		
		#region Data Deleting Methods 
		
		/// <summary>
		/// Deleting an ID that is already gone changes 0 rows and therefore throws instead of
		/// passing silently, so callers must handle DBConcurrencyException even for a repeated
		/// delete.
		/// </summary>
		public static void Delete(CampaignRowKey objKey)
		{
			string sql = @"DELETE FROM Campaign WHERE campaignid = @campaignid";
			using (System.Data.Common.DbCommand cm = DatabaseObj.Current.GetSqlStringCommand(sql))
			{
					
					DatabaseObj.Current.AddInParameter(cm, "@campaignid", DbType.Int32, objKey.CampaignID);
				
					int result = DatabaseObj.Current.ExecuteNonQuery(cm);
					if (result != 1) throw new DBConcurrencyException();
			}
		}
		#endregion 
	}
}
