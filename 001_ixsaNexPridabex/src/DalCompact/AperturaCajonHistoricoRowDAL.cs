/*
 * Stores and loads the history of cash-drawer openings; each AperturaCajonHistorico row holds a
 * time, an opening type, and optionally an employee and a reference. Read is the only place where
 * records become AperturaCajonHistoricoRow objects, and both Get and GetList use it. Read turns
 * NULL employee or reference columns into empty nullables, while Insert and Update turn those back
 * into DBNull. Insert lets the database assign the integer key and then reads the generated ID back
 * into obj. Update and Delete work by that key and insist that exactly one row is affected.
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
	internal class AperturaCajonHistoricoRowDAL
	{
		/// <summary>
		/// Positions follow the SELECT lists in Get and GetList: 0 ID, 1 time, 2 type, 3 employee,
		/// 4 reference. Only columns 3 and 4 are checked for NULL; a NULL in columns 0 to 2 would
		/// make GetInt32 or GetDateTime throw.
		/// </summary>
		public static void Read( AperturaCajonHistoricoRow obj, IDataRecord dr )
		{
			obj.AperturaCajonHistoricoID = dr.GetInt32( 0 );
			obj.FechaHora = dr.GetDateTime( 1 );
			obj.AperturaCajonTipoID = dr.GetInt32( 2 );
			// A NULL column gives a null EmpleadoID, and Insert and Update write null back as
			// DBNull, so an opening without an employee round-trips unchanged; ReferenciaID works
			// the same way.
			obj.EmpleadoID = !dr.IsDBNull( 3 ) ? dr.GetGuid( 3 ) : (Guid?)null;
		    obj.ReferenciaID = !dr.IsDBNull(4) ? dr.GetInt32(4) : (int?)null;
		}

		/// <summary>
		/// Loads one opening into the caller's obj. An unknown ID throws ArgumentException instead
		/// of leaving obj silently untouched.
		/// </summary>
		public static void Get( AperturaCajonHistoricoRowKey objKey, AperturaCajonHistoricoRow obj )
		{
			string sSQL = "SELECT AperturaCajonHistoricoID, FechaHora, AperturaCajonTipoID, EmpleadoID, ReferenciaID " +
                " FROM AperturaCajonHistorico WHERE AperturaCajonHistoricoID = @AperturaCajonHistoricoID";

			using ( DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand( sSQL ) )
			{
				#region Parameters
			    //// 
				////       parameter: @AperturaCajonHistoricoID
				////            type: Int
				//// nullable value: False
                DatabaseObj.Current.AddInParameter(cmd, "@AperturaCajonHistoricoID", DbType.Int32, objKey.AperturaCajonHistoricoID);
				#endregion

				using ( IDataReader dr = DatabaseObj.Current.ExecuteReader( cmd ) )
				{
					if (dr.Read())
						Read(obj, dr);
					else
						throw new ArgumentException();
				}
			}
		}

		/// <summary>
		/// Appends every opening in the table, unfiltered and unordered, to the existing contents
		/// of collection. With 10 stored openings and an empty list, the list ends with 10 rows.
		/// </summary>
		public static void GetList( IList collection )
		{
			string sSQL = "SELECT AperturaCajonHistoricoID, FechaHora, AperturaCajonTipoID, EmpleadoID, ReferenciaID FROM AperturaCajonHistorico";

			using ( DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand( sSQL ) )
			{
				using ( IDataReader dr = DatabaseObj.Current.ExecuteReader( cmd ) )
				{
					while (dr.Read())
					{
						AperturaCajonHistoricoRow obj = new AperturaCajonHistoricoRow();
						Read(obj, dr);
						collection.Add(obj);
					}
				}
			}
		}

		/// <summary>
		/// No COALESCE is applied here. FechaHora and AperturaCajonTipoID are always sent as given,
		/// and the two nullable fields become DBNull when they have no value.
		/// </summary>
		public static void Insert( AperturaCajonHistoricoRow obj )
		{
			#region SQL Insert
			string sSQL = "INSERT INTO AperturaCajonHistorico (FechaHora, AperturaCajonTipoID, EmpleadoID, ReferenciaID) VALUES (@fechahora, @aperturacajontipoid, @empleadoid, @referenciaid)";
			#endregion

			using ( DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand( sSQL ) )
			{
				#region Parameters
                #region DateTime parameters
                //// 
                ////       parameter: @fechahora
                ////            type: DateTime
                //// nullable value: False
                DatabaseObj.Current.AddParameter(cmd, "@fechahora", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.FechaHora);
                #endregion
                #region Int parameters
                //// 
                ////       parameter: @aperturacajontipoid
                ////            type: Int
                //// nullable value: False
                DatabaseObj.Current.AddParameter(cmd, "@aperturacajontipoid", DbType.Int32, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.AperturaCajonTipoID);
                #endregion
                #region Nullable Guid parameters
                //// 
                ////       parameter: @empleadoid
                ////            type: Guid
                //// nullable value: True
                DatabaseObj.Current.AddParameter(cmd, "@empleadoid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.EmpleadoID.HasValue ? (object)obj.EmpleadoID.Value : DBNull.Value);
                #endregion
                #region Nullable Int parameters
                ////
                ////       parameter: @referenciaid
                ////            type: Int
                //// nullable value: True
                DatabaseObj.Current.AddParameter(cmd, "@referenciaid", DbType.Int32, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.ReferenciaID.HasValue ? (object)obj.ReferenciaID.Value : DBNull.Value);
                #endregion
				#endregion

				// Both commands share the scope's connection, so @@IDENTITY is this insert's key.
				using (TransactionScope scope = new TransactionScope())
				{
					// The affected count is not checked. A failing insert shows up only as the
					// exception this call throws, and in that case the ID lookup below never runs.
					DatabaseObj.Current.ExecuteNonQuery( cmd );

					#region Get Identity value
					// Sets obj's key to the identity the insert generated.
					obj.AperturaCajonHistoricoID = Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(CommandType.Text, "SELECT @@IDENTITY")) ;
					#endregion
					scope.Complete();
				}

			}
		}

		/// <summary>
		/// Overwrites all four data columns of the row with obj's key, which sets EmpleadoID and
		/// ReferenciaID to NULL when obj has no value for them.
		/// </summary>
		public static void Update( AperturaCajonHistoricoRow obj )
		{
			string sSQL = "UPDATE AperturaCajonHistorico SET FechaHora = @fechahora, EmpleadoID = @empleadoid, ReferenciaID = @referenciaid, AperturaCajonTipoID = @aperturacajontipoid WHERE AperturaCajonHistoricoID = @AperturaCajonHistoricoID";

			using ( DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand( sSQL ) )
			{
				#region Parameters
                #region Int parameters
                //// 
                ////       parameter: @AperturaCajonHistoricoID
                ////            type: Int
                //// nullable value: False
                DatabaseObj.Current.AddParameter(cmd, "@AperturaCajonHistoricoID", DbType.Int32, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.AperturaCajonHistoricoID);
                #endregion
                #region DateTime parameters
                //// 
                ////       parameter: @fechahora
                ////            type: DateTime
                //// nullable value: False
                DatabaseObj.Current.AddParameter(cmd, "@fechahora", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.FechaHora);
                #endregion
                #region Nullable Guid parameters
                //// 
                ////       parameter: @empleadoid
                ////            type: Guid
                //// nullable value: True
                DatabaseObj.Current.AddParameter(cmd, "@empleadoid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.EmpleadoID.HasValue ? (object)obj.EmpleadoID.Value : DBNull.Value);
                #endregion
                #region Nullable Int parameters
                ////
                ////       parameter: @referenciaid
                ////            type: Int
                //// nullable value: True
                DatabaseObj.Current.AddParameter(cmd, "@referenciaid", DbType.Int32, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.ReferenciaID.HasValue ? (object)obj.ReferenciaID.Value : DBNull.Value);
                #endregion
                #region Int parameters
                //// 
                ////       parameter: @aperturacajontipoid
                ////            type: Int
                //// nullable value: False
                DatabaseObj.Current.AddParameter(cmd, "@aperturacajontipoid", DbType.Int32, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.AperturaCajonTipoID);
                #endregion
				#endregion

				// Zero affected rows, as when the opening was deleted meanwhile or its ID was
				// never saved, raises DBConcurrencyException.
				if (DatabaseObj.Current.ExecuteNonQuery(cmd) != 1)
					throw new DBConcurrencyException();
			}
		}

		public static void Delete( AperturaCajonHistoricoRowKey objKey )
		{
			string sSQL = "DELETE FROM AperturaCajonHistorico WHERE AperturaCajonHistoricoID = @AperturaCajonHistoricoID";

			using ( DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand( sSQL ) )
			{
				#region Parameters
			    //// 
				////       parameter: @AperturaCajonHistoricoID
				////            type: Int
				//// nullable value: False
                DatabaseObj.Current.AddInParameter(cmd, "@AperturaCajonHistoricoID", DbType.Int32, objKey.AperturaCajonHistoricoID);
				#endregion

				// Deleting a missing ID is reported the same way as in Update.
				if (DatabaseObj.Current.ExecuteNonQuery(cmd) != 1)
					throw new DBConcurrencyException();
			}
		}
	}
}
