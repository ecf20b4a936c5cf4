/*
 * Moves CajaMovimiento rows between the database and CajaMovimientoRow objects, and each method
 * runs its own command on the shared DatabaseObj.Current database. Get and GetList both feed
 * records from the same eight-column SELECT into Read, which maps them by position. Insert writes
 * a movement and then sets the object's key from the identity it generated. Update
 * rewrites all columns of one movement and Delete removes one, and both treat any affected-row
 * count other than one as a DBConcurrencyException. Only factorconversion is nullable end to end:
 * a decimal? on the object and DBNull in parameters.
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
	internal class CajaMovimientoRowDAL
	{
		#region read
        /// <summary>
        /// Reads by ordinal: 0 movement key, 1 cajaID, 2 concept key, 3 concept text, 4 amount, 5
        /// date, 6 employee Guid, 7 conversion factor; the typed getters on 0 to 6 throw when the
        /// column is NULL, so only column 7 may be empty.
        /// </summary>
        public static void Read(CajaMovimientoRow obj, IDataRecord dr)
		{
			obj.CajaMovimientoID = dr.GetInt32(0);
			obj.CajaID = dr.GetInt32(1);
			obj.CajaMovimientoConceptoID = dr.GetInt32(2);
			obj.Concepto = dr.GetString(3);
			obj.Importe = dr.GetDecimal(4);
			obj.Fecha = dr.GetDateTime(5);
			obj.EmpleadoID = dr.GetGuid(6);
            // Casting null to decimal? gives both branches of the conditional the type decimal?; a
            // NULL factor becomes null rather than 0.
            obj.FactorConversion = (dr.IsDBNull(7) ? (decimal?)null : dr.GetDecimal(7));
		}
		#endregion

		#region get
        /// <summary>
        /// Fills obj from the movement whose key is objKey.CajaMovimientoID; when no movement
        /// matches, it throws ArgumentException and obj is left as it was.
        /// </summary>
        public static void Get(CajaMovimientoRowKey objKey, CajaMovimientoRow obj)
		{
			string sql = @"SELECT cajaMovimientoID, cajaID, cajaMovimientoConceptoID, concepto, importe, fecha, empleadoID, factorconversion FROM CajaMovimiento WHERE cajaMovimientoID = @cajaMovimientoID";

            using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql))
			{
                DatabaseObj.Current.AddInParameter(cmd, "@cajamovimientoid", DbType.Int32, objKey.CajaMovimientoID);
				
                using (IDataReader dr = DatabaseObj.Current.ExecuteReader(cmd))
				{
					// Only the first record is used, because the query filters on the table's key.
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
        /// Appends every movement in the table to collection, one new CajaMovimientoRow per record,
        /// without clearing what collection already holds; no filter by cajaID is applied here.
        /// </summary>
        public static void GetList(System.Collections.IList collection)
        {
			
			string sql = @"SELECT cajaMovimientoID, cajaID, cajaMovimientoConceptoID, concepto, importe, fecha, empleadoID, factorconversion FROM CajaMovimiento";

            using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql))
			{
                
                using (IDataReader dr = DatabaseObj.Current.ExecuteReader(cmd))
				{
					while (dr.Read()) 
					{
						// A separate object per record is needed because collection keeps each
						// reference that Read fills.
						CajaMovimientoRow tmp = new CajaMovimientoRow();
						Read(tmp, dr);
						collection.Add(tmp);
					}
				}

			}
		}
        #endregion

		#endregion

		#region insert	
        public static void Insert(CajaMovimientoRow obj)
		{
			// COALESCE gives '0' for cajaid, cajamovimientoconceptoid and importe and '' for
			// concepto, fecha and empleadoid when their parameters are DBNull; factorconversion
			// has no fallback and stays NULL when absent.
			string sql = @"INSERT INTO CajaMovimiento (cajaid, cajamovimientoconceptoid, concepto, importe, fecha, empleadoid, factorConversion) VALUES (COALESCE(@cajaid, '0'), COALESCE(@cajamovimientoconceptoid, '0'), COALESCE(@concepto, ''), COALESCE(@importe, '0'), COALESCE(@fecha, ''), COALESCE(@empleadoid, ''), @factorconversion)";

            using (DbCommand cmd=DatabaseObj.Current.GetSqlStringCommand(sql))
            {


                DatabaseObj.Current.AddParameter(cmd, "@cajaid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, (obj.CajaID==null?DBNull.Value:(object)obj.CajaID));	
                DatabaseObj.Current.AddParameter(cmd, "@cajamovimientoconceptoid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, (obj.CajaMovimientoConceptoID==null?DBNull.Value:(object)obj.CajaMovimientoConceptoID));	
                DatabaseObj.Current.AddParameter(cmd, "@concepto", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (obj.Concepto==null?DBNull.Value:(object)obj.Concepto));	
                // The amount is sent as DbType.Currency with precision 19 and scale 4, the same typing
                // used for factorconversion.
                DatabaseObj.Current.AddParameter(cmd, "@importe", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current, (obj.Importe==null?DBNull.Value:(object)obj.Importe));	
                DatabaseObj.Current.AddParameter(cmd, "@fecha", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (obj.Fecha==null?DBNull.Value:(object)obj.Fecha));	
                DatabaseObj.Current.AddParameter(cmd, "@empleadoid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (obj.EmpleadoID==null?DBNull.Value:(object)obj.EmpleadoID));	
                // HasValue on the decimal? factor decides the value, so a factor with no value becomes
                // DBNull and the column is stored as NULL.
                DatabaseObj.Current.AddParameter(cmd, "@factorconversion", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current, (obj.FactorConversion.HasValue?(object)obj.FactorConversion:DBNull.Value));	

				int ret;
                // Both commands share the scope's connection, so @@IDENTITY is this insert's key.
                using (TransactionScope scope = new TransactionScope())
                {
                    // The affected-row count is discarded when ret is reassigned below.
                    ret = DatabaseObj.Current.ExecuteNonQuery(cmd);

                    // Obtenemos la PK insertada
                    ret = Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(CommandType.Text, "SELECT @@IDENTITY"));
                    scope.Complete();
                }


                obj.CajaMovimientoID = ret;
            }
        }
		
		#endregion

		#region Update
        /// <summary>
        /// Rewrites all seven data columns of the movement matching obj.CajaMovimientoID, so obj
        /// must carry every value, including the ones that did not change.
        /// </summary>
        public static void Update(CajaMovimientoRow obj)
		{
            // factorconversion is assigned without COALESCE, so a movement updated with no factor
            // loses any factor stored before.
            string sql = @"UPDATE CajaMovimiento SET cajaid = COALESCE(@cajaid,'0'), cajamovimientoconceptoid = COALESCE(@cajamovimientoconceptoid,'0'), concepto = COALESCE(@concepto,''), importe = COALESCE(@importe,''), fecha = COALESCE(@fecha,'0'), empleadoid = COALESCE(@empleadoid,''), factorconversion = @factorconversion WHERE cajamovimientoid = @cajamovimientoid";
            
            using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql))
			{
				DatabaseObj.Current.AddParameter(cmd, "@cajamovimientoid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, (obj.CajaMovimientoID==null?null:(object)obj.CajaMovimientoID));
				DatabaseObj.Current.AddParameter(cmd, "@cajaid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, (obj.CajaID==null?null:(object)obj.CajaID));
				DatabaseObj.Current.AddParameter(cmd, "@cajamovimientoconceptoid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, (obj.CajaMovimientoConceptoID==null?null:(object)obj.CajaMovimientoConceptoID));
				DatabaseObj.Current.AddParameter(cmd, "@concepto", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (obj.Concepto==null?DBNull.Value:(object)obj.Concepto));
				DatabaseObj.Current.AddParameter(cmd, "@importe", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current, (obj.Importe==null?null:(object)obj.Importe));
				DatabaseObj.Current.AddParameter(cmd, "@fecha", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (obj.Fecha==null?null:(object)obj.Fecha));
				DatabaseObj.Current.AddParameter(cmd, "@empleadoid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (obj.EmpleadoID==null?null:(object)obj.EmpleadoID));
				// As in Insert, a factor with no value is sent as DBNull, clearing the column.
				DatabaseObj.Current.AddParameter(cmd, "@factorconversion", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current, (obj.FactorConversion.HasValue ? (object)obj.FactorConversion : DBNull.Value));
				
                // Zero rows means the movement's key no longer exists; more than one would mean
                // the key is not unique, and both cases throw.
                if (DatabaseObj.Current.ExecuteNonQuery(cmd) != 1)
				{
                    throw new DBConcurrencyException();
				}
			}
		}
		#endregion

        #region delete
        /// <summary>
        /// Deletes the movement by key alone; repeating the call for the same key affects zero rows
        /// and throws DBConcurrencyException.
        /// </summary>
        public static void Delete(CajaMovimientoRowKey objKey)
        {
            
            string sql = @"DELETE FROM CajaMovimiento WHERE cajamovimientoid = @cajamovimientoid";

            
            using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql))
            {
                DatabaseObj.Current.AddInParameter(cmd, "@cajamovimientoid", DbType.Int32, objKey.CajaMovimientoID);

                if (DatabaseObj.Current.ExecuteNonQuery(cmd) != 1)
                {
                    throw new DBConcurrencyException();
                }

            }

        }
        #endregion

	}
}
