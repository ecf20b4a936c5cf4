/*
 * Reads and writes rows of the Caja table through CajaRow objects, sending every command to the
 * shared DatabaseObj.Current database. Get and GetList share one five-column SELECT whose column
 * order Read depends on. Insert stores a row and then copies the identity it generated back onto
 * the object. Update and Delete require exactly one affected row and raise DBConcurrencyException
 * otherwise. The nullable columns ssID and Foto travel as null in objects and as DBNull in
 * parameters.
 */
using System;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Transactions;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ixsaNex.Pridabex.Data;
using ixsaNex.Pridabex.Data.Entities;
using ixsaNex.Pridabex.Biz.Data;

namespace ixsaNex.Pridabex.DalCompact
{
	internal class CajaRowDAL
	{
		#region read
        /// <summary>
        /// Maps a record by ordinal: 0 cajaID, 1 nombre, 2 ssID, 3 Foto, 4 Eliminado; GetString on
        /// 1 and GetInt32 on 4 throw when those columns are NULL, so only ssID and Foto may be
        /// empty.
        /// </summary>
        public static void Read(CajaRow obj, IDataRecord dr)
		{
			obj.CajaID = dr.GetInt32(0);
			obj.Nombre = dr.GetString(1);
			// A NULL ssID becomes null, not an empty string, and a NULL Foto becomes a null array.
			obj.SsID = (!dr.IsDBNull(2) ? dr.GetString(2) : null);
			obj.Foto = (!dr.IsDBNull(3) ? (Byte[])dr[3] : null);
			obj.Eliminado = dr.GetInt32(4);
		}
		#endregion

		#region get
        /// <summary>
        /// Loads the Caja row with the key's CajaID into obj; when no row matches, it throws an
        /// ArgumentException with no message instead of returning.
        /// </summary>
        public static void Get(CajaRowKey objKey, CajaRow obj)
		{
			string sql = @"SELECT cajaID, nombre, ssID, Foto, Eliminado FROM Caja WHERE cajaID = @cajaID";

            using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql))
			{
                DatabaseObj.Current.AddInParameter(cmd, "@cajaid", DbType.Int32, objKey.CajaID);
				
                using (IDataReader dr = DatabaseObj.Current.ExecuteReader(cmd))
				{
					if(dr.Read()) 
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
        
		#region GetList
        /// <summary>
        /// Adds one new CajaRow per table row to the end of collection; rows already in collection
        /// are kept, and the rows arrive in whatever order the database returns them.
        /// </summary>
        public static void GetList(System.Collections.IList collection)
        {
			
			string sql = @"SELECT cajaID, nombre, ssID, Foto, Eliminado FROM Caja";

            using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql))
			{
                
                using (IDataReader dr = DatabaseObj.Current.ExecuteReader(cmd))
				{
					while (dr.Read()) 
					{
						// Each row needs its own instance because collection stores the reference
						// that Read fills.
						CajaRow tmp = new CajaRow();
						Read(tmp, dr);
						collection.Add(tmp);
					}
				}

			}
		}
        #endregion

		#endregion

		#region insert	
        public static void Insert(CajaRow obj)
		{
			// COALESCE falls back to '' for nombre and '0' for eliminado when their parameters are
			// DBNull; ssid and foto are inserted as given, so null stays NULL.
			string sql = @"INSERT INTO Caja (nombre, ssid, foto, eliminado) VALUES (COALESCE(@nombre, ''), @ssid, @foto, COALESCE(@eliminado, '0'))";

            using (DbCommand cmd=DatabaseObj.Current.GetSqlStringCommand(sql))
            {


                DatabaseObj.Current.AddParameter(cmd, "@nombre", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (obj.Nombre==null?DBNull.Value:(object)obj.Nombre));	
                DatabaseObj.Current.AddParameter(cmd, "@ssid", DbType.String, 50, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (obj.SsID==null?DBNull.Value:(object)obj.SsID));	
                DatabaseObj.Current.AddParameter(cmd, "@foto", DbType.Binary, Biz.Consts.MAX_IMAGE_SIZE, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (obj.Foto==null?DBNull.Value:(object)obj.Foto));	
                DatabaseObj.Current.AddParameter(cmd, "@eliminado", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, (obj.Eliminado==null?DBNull.Value:(object)obj.Eliminado));	

				int ret;
                // Both commands share the scope's connection, so @@IDENTITY is this insert's key.
                using (TransactionScope scope = new TransactionScope())
                {
                    // The affected-row count in ret is replaced below and is not checked for the insert.
                    ret = DatabaseObj.Current.ExecuteNonQuery(cmd);

                    // Obtenemos la PK insertada
                    ret = Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(CommandType.Text, "SELECT @@IDENTITY"));
                    scope.Complete();
                }


                obj.CajaID = ret;
            }

        }
		
		#endregion

		#region Update
        /// <summary>
        /// Overwrites nombre, ssid, foto and eliminado of the row matching obj.CajaID; because ssid
        /// and foto have no COALESCE, a caller that leaves them null on obj blanks them in the
        /// table, so load the row with Get before changing it.
        /// </summary>
        public static void Update(CajaRow obj)
		{
            string sql = @"UPDATE Caja SET nombre = COALESCE(@nombre,''), ssid = @ssid, foto = @foto, eliminado = COALESCE(@eliminado,'0') WHERE cajaid = @cajaid";
            
            using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql))
			{
				DatabaseObj.Current.AddParameter(cmd, "@cajaid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, (obj.CajaID==null?null:(object)obj.CajaID));
				DatabaseObj.Current.AddParameter(cmd, "@nombre", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (obj.Nombre==null?null:(object)obj.Nombre));
				// ssid and foto are the only parameters here mapped to DBNull, matching their
				// nullable columns.
				DatabaseObj.Current.AddParameter(cmd, "@ssid", DbType.String, 50, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (obj.SsID==null?DBNull.Value:(object)obj.SsID));
				DatabaseObj.Current.AddParameter(cmd, "@foto", DbType.Binary, Biz.Consts.MAX_IMAGE_SIZE, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (obj.Foto == null ? DBNull.Value : (object)obj.Foto));
				DatabaseObj.Current.AddParameter(cmd, "@eliminado", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, (obj.Eliminado==null?null:(object)obj.Eliminado));
				
                // Anything other than one row, such as zero when the key was deleted meanwhile, is
                // reported as a concurrency conflict.
                if (DatabaseObj.Current.ExecuteNonQuery(cmd) != 1)
				{
                    throw new DBConcurrencyException();
				}
			}
		}
		#endregion

        #region delete
        /// <summary>
        /// Removes the row by CajaID only; a key that no longer exists affects zero rows and throws
        /// DBConcurrencyException.
        /// </summary>
        public static void Delete(CajaRowKey objKey)
        {
            
            string sql = @"DELETE FROM Caja WHERE cajaid = @cajaid";

            
            using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql))
            {
                DatabaseObj.Current.AddInParameter(cmd, "@cajaid", DbType.Int32, objKey.CajaID);

                if (DatabaseObj.Current.ExecuteNonQuery(cmd) != 1)
                {
                    throw new DBConcurrencyException();
                }

            }

        }
        #endregion

	}
}
