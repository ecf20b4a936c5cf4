/*
 * Persists security profiles, each an integer key plus a name, between the PerfilSeguridad table
 * and PerfilSeguridadRow objects. Get and GetList share Read for the mapping. Insert lets the
 * database assign the key and reads the generated one back into obj. Update and Delete address a
 * profile by that key and require exactly one affected row.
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
	internal class PerfilSeguridadRowDAL
	{
		/// <summary>
		/// Column 0 is the key and column 1 the name. GetString throws on a NULL name, which the
		/// COALESCE in Insert and Update prevents for rows written here.
		/// </summary>
		public static void Read( PerfilSeguridadRow obj, IDataRecord dr )
		{
			obj.PerfilSeguridadID = dr.GetInt32( 0 );
			obj.Nombre = dr.GetString( 1 );
		}

		/// <summary>
		/// Throws ArgumentException when no profile has the key; otherwise obj is filled in place.
		/// </summary>
		public static void Get( PerfilSeguridadRowKey objKey, PerfilSeguridadRow obj )
		{
			string sSQL = "SELECT perfilSeguridadID, nombre FROM PerfilSeguridad WHERE perfilSeguridadID = @perfilSeguridadID";

			using ( DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand( sSQL ) )
			{
				#region Parameters
			    //// 
				////       parameter: @perfilseguridadid
				////            type: Int
				//// nullable value: False
                DatabaseObj.Current.AddInParameter(cmd, "@perfilseguridadid", DbType.Int32, objKey.PerfilSeguridadID);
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
		/// Adds every profile to collection after its existing items; nothing is cleared or sorted.
		/// </summary>
		public static void GetList( IList collection )
		{
			string sSQL = "SELECT perfilSeguridadID, nombre FROM PerfilSeguridad";

			using ( DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand( sSQL ) )
			{
				using ( IDataReader dr = DatabaseObj.Current.ExecuteReader( cmd ) )
				{
					while (dr.Read())
					{
						PerfilSeguridadRow obj = new PerfilSeguridadRow();
						Read(obj, dr);
						collection.Add(obj);
					}
				}
			}
		}

		public static void Insert( PerfilSeguridadRow obj )
		{
			#region SQL Insert
			// A null Nombre is stored as empty text, so a later Read gets an empty string rather
			// than failing.
			string sSQL = "INSERT INTO PerfilSeguridad (nombre) VALUES (COALESCE(@nombre, ''))";
			#endregion

			using ( DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand( sSQL ) )
			{
				#region Parameters
                #region String parameters
                //// 
                ////       parameter: @nombre
                ////            type: String
                //// nullable value: False
                DatabaseObj.Current.AddParameter(cmd, "@nombre", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Nombre);
                #endregion
				#endregion

				// Both commands share the scope's connection, so @@IDENTITY is this insert's key.
				using (TransactionScope scope = new TransactionScope())
				{
					DatabaseObj.Current.ExecuteNonQuery( cmd );

					#region Get Identity value
					// obj.PerfilSeguridadID is set from the identity the insert generated.
					obj.PerfilSeguridadID = Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(CommandType.Text, "SELECT @@IDENTITY")) ;
					#endregion
					scope.Complete();
				}

			}
		}

		/// <summary>
		/// Renames the profile with obj's key.
		/// </summary>
		public static void Update( PerfilSeguridadRow obj )
		{
			string sSQL = "UPDATE PerfilSeguridad SET nombre = COALESCE(@nombre,'') WHERE perfilseguridadid = @perfilseguridadid";

			using ( DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand( sSQL ) )
			{
				#region Parameters
                #region Int parameters
                //// 
                ////       parameter: @perfilseguridadid
                ////            type: Int
                //// nullable value: False
                DatabaseObj.Current.AddParameter(cmd, "@perfilseguridadid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.PerfilSeguridadID);
                #endregion
                #region String parameters
                //// 
                ////       parameter: @nombre
                ////            type: String
                //// nullable value: False
                DatabaseObj.Current.AddParameter(cmd, "@nombre", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Nombre);
                #endregion
				#endregion

				// Only a single changed row counts as success. A count of 0, meaning the key is
				// not in the table, raises DBConcurrencyException.
				if (DatabaseObj.Current.ExecuteNonQuery(cmd) != 1)
					throw new DBConcurrencyException();
			}
		}

		public static void Delete( PerfilSeguridadRowKey objKey )
		{
			string sSQL = "DELETE FROM PerfilSeguridad WHERE perfilseguridadid = @perfilseguridadid";

			using ( DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand( sSQL ) )
			{
				#region Parameters
			    //// 
				////       parameter: @perfilseguridadid
				////            type: Int
				//// nullable value: False
                DatabaseObj.Current.AddInParameter(cmd, "@perfilseguridadid", DbType.Int32, objKey.PerfilSeguridadID);
				#endregion

				// The same one-row rule as in Update applies, so deleting an absent profile
				// throws.
				if (DatabaseObj.Current.ExecuteNonQuery(cmd) != 1)
					throw new DBConcurrencyException();
			}
		}
	}
}
