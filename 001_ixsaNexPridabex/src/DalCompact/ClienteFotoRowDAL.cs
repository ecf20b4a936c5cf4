/*
 * Maps rows of the ClienteFoto table to ClienteFotoRow objects and back, and every method opens
 * its own command on the shared DatabaseObj.Current database. Get and GetList run the same
 * four-column SELECT and pass each record to Read, so the column order in those queries must match
 * the ordinals Read uses. Insert writes the row and then reads the identity it generated
 * back into the object. Update and Delete accept only exactly one affected row and raise
 * DBConcurrencyException in every other case.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Transactions;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ixsaNex.Pridabex.Data;
using ixsaNex.Pridabex.Data.Entities;
using ixsaNex.Pridabex.Biz.Data;

namespace ixsaNex.Pridabex.DalCompact
{
	internal class ClienteFotoRowDAL
	{
		#region read
        /// <summary>
        /// Copies one record into obj by ordinal: 0 is the photo key, 1 the client Guid, 2 the date
        /// and 3 the photo bytes, so any query feeding this method must select the columns in that
        /// order.
        /// </summary>
        public static void Read(ClienteFotoRow obj, IDataRecord dr)
		{
			obj.ClienteFotoID = dr.GetInt32(0);
			obj.ClienteID = dr.GetGuid(1);
			obj.Fecha = dr.GetDateTime(2);
			// The explicit null in the else branch matters when obj is reused, because otherwise
			// it would keep the bytes of a previously read row.
			if(!dr.IsDBNull(3)) 
			{
				obj.Foto = (Byte[])dr[3];
			}
			else
			{
				obj.Foto = null;
			}
		}
		#endregion

		#region get
        /// <summary>
        /// Fills the caller's obj instead of returning a new one; a key with no matching row
        /// surfaces as an ArgumentException, not as an untouched object.
        /// </summary>
        public static void Get(ClienteFotoRowKey objKey, ClienteFotoRow obj)
		{
			string sql = @"SELECT clienteFotoID, clienteID, fecha, foto FROM ClienteFoto WHERE clienteFotoID = @clienteFotoID";

            using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql))
			{
                DatabaseObj.Current.AddInParameter(cmd, "@clientefotoid", DbType.Int32, objKey.ClienteFotoID);
				
                using (IDataReader dr = DatabaseObj.Current.ExecuteReader(cmd))
				{
					// Only the first record is read, since the lookup is on the table's key.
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
        /// Appends one new ClienteFotoRow per table row without clearing collection first, so
        /// existing items stay and an empty table leaves it unchanged.
        /// </summary>
        public static void GetList(System.Collections.IList collection)
        {
			
			string sql = @"SELECT clienteFotoID, clienteID, fecha, foto FROM ClienteFoto";

            using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql))
			{
                
                using (IDataReader dr = DatabaseObj.Current.ExecuteReader(cmd))
				{
					while (dr.Read()) 
					{
						// A fresh object is needed on each pass because collection keeps
						// references; reusing one would leave every entry holding the last row.
						ClienteFotoRow tmp = new ClienteFotoRow();
						Read(tmp, dr);
						collection.Add(tmp);
					}
				}

			}
		}
        #endregion

		#endregion

		#region insert	
        public static void Insert(ClienteFotoRow obj)
		{
			// COALESCE swaps in '' when @clienteid or @fecha arrives as DBNull; @foto has no
			// fallback, so a null photo is stored as NULL.
			string sql = @"INSERT INTO ClienteFoto (clienteid, fecha, foto) VALUES (COALESCE(@clienteid, ''), COALESCE(@fecha, ''), @foto)";

            using (DbCommand cmd=DatabaseObj.Current.GetSqlStringCommand(sql))
            {


                DatabaseObj.Current.AddParameter(cmd, "@clienteid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (obj.ClienteID==null?DBNull.Value:(object)obj.ClienteID));	
                DatabaseObj.Current.AddParameter(cmd, "@fecha", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (obj.Fecha==null?DBNull.Value:(object)obj.Fecha));	
                DatabaseObj.Current.AddParameter(cmd, "@foto", DbType.Binary, Biz.Consts.MAX_IMAGE_SIZE,  ParameterDirection.Input, true, 0, 0, null,DataRowVersion.Current, (obj.Foto==null?DBNull.Value:(object)obj.Foto));	

				int ret;
                // Both commands share the scope's connection, so @@IDENTITY is this insert's key.
                using (TransactionScope scope = new TransactionScope())
                {
                    ret = DatabaseObj.Current.ExecuteNonQuery(cmd);

                    // Obtenemos la PK insertada
                    ret = Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(CommandType.Text, "SELECT @@IDENTITY"));
                    scope.Complete();
                }


                obj.ClienteFotoID = ret;
            }

        }
		
		#endregion

		#region Update
        /// <summary>
        /// Rewrites every column of the row whose key equals obj.ClienteFotoID, so obj should carry
        /// all current values, not only the changed ones.
        /// </summary>
        public static void Update(ClienteFotoRow obj)
		{
            string sql = @"UPDATE ClienteFoto SET clienteid = COALESCE(@clienteid,'0'), fecha = COALESCE(@fecha,''), foto = @foto WHERE clientefotoid = @clientefotoid";
            
            using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql))
			{
				DatabaseObj.Current.AddParameter(cmd, "@clientefotoid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, (obj.ClienteFotoID==null?null:(object)obj.ClienteFotoID));
				DatabaseObj.Current.AddParameter(cmd, "@clienteid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (obj.ClienteID==null?null:(object)obj.ClienteID));
				DatabaseObj.Current.AddParameter(cmd, "@fecha", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (obj.Fecha==null?null:(object)obj.Fecha));
                // foto is set without COALESCE in the SQL, so a null photo on obj clears the
                // stored photo.
                DatabaseObj.Current.AddParameter(cmd, "@foto", DbType.Binary, Biz.Consts.MAX_IMAGE_SIZE, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (obj.Foto==null? DBNull.Value :(object)obj.Foto));
	
				
                // Zero affected rows means no row has this key any more; the exception carries no
                // detail about which row it was.
                if (DatabaseObj.Current.ExecuteNonQuery(cmd) != 1)
				{
                    throw new DBConcurrencyException();
				}
			}
		}
		#endregion

        #region delete
        /// <summary>
        /// Deletes by key alone; a second Delete of the same key affects zero rows and throws
        /// DBConcurrencyException.
        /// </summary>
        public static void Delete(ClienteFotoRowKey objKey)
        {
            
            string sql = @"DELETE FROM ClienteFoto WHERE clientefotoid = @clientefotoid";

            
            using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql))
            {
                DatabaseObj.Current.AddInParameter(cmd, "@clientefotoid", DbType.Int32, objKey.ClienteFotoID);

                if (DatabaseObj.Current.ExecuteNonQuery(cmd) != 1)
                {
                    throw new DBConcurrencyException();
                }

            }

        }
        #endregion

	}
}
