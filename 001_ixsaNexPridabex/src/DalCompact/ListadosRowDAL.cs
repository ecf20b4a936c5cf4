/*
 * Moves Listados rows between the database and ListadosRow objects, and every read goes through
 * Read, so the SELECT column order must match its ordinals. Unlike brands, listing keys are
 * integers the database assigns. Insert leaves ListadoID out of the statement and afterwards
 * queries the generated ListadoID to set it on obj. Update and Delete find the row by ListadoID and
 * require exactly one affected row.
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
	internal class ListadosRowDAL
	{
		/// <summary>
		/// Reads by position: 0 ID, 1 display name, 2 table name. GetString throws on NULL, and the
		/// COALESCE in Insert and Update keeps NULL out of the name columns for rows written here.
		/// </summary>
		public static void Read( ListadosRow obj, IDataRecord dr )
		{
			obj.ListadoID = dr.GetInt32( 0 );
			obj.NombreMostrar = dr.GetString( 1 );
			obj.NombreTabla = dr.GetString( 2 );
		}

		/// <summary>
		/// Fills obj in place and throws ArgumentException when no listing has the key.
		/// </summary>
		public static void Get( ListadosRowKey objKey, ListadosRow obj )
		{
			string sSQL = "SELECT ListadoID, NombreMostrar, NombreTabla FROM Listados WHERE ListadoID = @ListadoID";

			using ( DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand( sSQL ) )
			{
				#region Parameters
			    //// 
				////       parameter: @listadoid
				////            type: Int
				//// nullable value: False
                DatabaseObj.Current.AddInParameter(cmd, "@listadoid", DbType.Int32, objKey.ListadoID);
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
		/// Adds a new ListadosRow for each table row after whatever the collection already holds;
		/// an empty table adds nothing.
		/// </summary>
		public static void GetList( IList collection )
		{
			string sSQL = "SELECT ListadoID, NombreMostrar, NombreTabla FROM Listados";

			using ( DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand( sSQL ) )
			{
				using ( IDataReader dr = DatabaseObj.Current.ExecuteReader( cmd ) )
				{
					while (dr.Read())
					{
						ListadosRow obj = new ListadosRow();
						Read(obj, dr);
						collection.Add(obj);
					}
				}
			}
		}

		/// <summary>
		/// Any ListadoID already on obj is ignored by the insert and replaced afterwards.
		/// </summary>
		public static void Insert( ListadosRow obj )
		{
			#region SQL Insert
			string sSQL = "INSERT INTO Listados (nombremostrar, nombretabla) VALUES (COALESCE(@nombremostrar, ''), COALESCE(@nombretabla, ''))";
			#endregion

			using ( DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand( sSQL ) )
			{
				#region Parameters
                #region String parameters
                //// 
                ////       parameter: @nombremostrar
                ////            type: String
                //// nullable value: False
                DatabaseObj.Current.AddParameter(cmd, "@nombremostrar", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.NombreMostrar);
                #endregion
                #region String parameters
                //// 
                ////       parameter: @nombretabla
                ////            type: String
                //// nullable value: True
                DatabaseObj.Current.AddParameter(cmd, "@nombretabla", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.NombreTabla);
                #endregion
				#endregion

				// Both commands share the scope's connection, so @@IDENTITY is this insert's key.
				using (TransactionScope scope = new TransactionScope())
				{
					DatabaseObj.Current.ExecuteNonQuery( cmd );

					#region Get Identity value
					// The new key is the identity the insert generated, read by a separate
					// command once the insert has finished.
					obj.ListadoID = Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(CommandType.Text, "SELECT @@IDENTITY")) ;
					#endregion
					scope.Complete();
				}

			}
		}

		/// <summary>
		/// Rewrites both names of the row whose ID is obj.ListadoID.
		/// </summary>
		public static void Update( ListadosRow obj )
		{
			string sSQL = "UPDATE Listados SET nombremostrar = COALESCE(@nombremostrar,''), nombretabla = COALESCE(@nombretabla,'') WHERE listadoid = @listadoid";

			using ( DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand( sSQL ) )
			{
				#region Parameters
                #region Int parameters
                //// 
                ////       parameter: @listadoid
                ////            type: Int
                //// nullable value: False
                DatabaseObj.Current.AddParameter(cmd, "@listadoid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.ListadoID);
                #endregion
                #region String parameters
                //// 
                ////       parameter: @nombremostrar
                ////            type: String
                //// nullable value: False
                DatabaseObj.Current.AddParameter(cmd, "@nombremostrar", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.NombreMostrar);
                #endregion
                #region String parameters
                //// 
                ////       parameter: @nombretabla
                ////            type: String
                //// nullable value: True
                DatabaseObj.Current.AddParameter(cmd, "@nombretabla", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.NombreTabla);
                #endregion
				#endregion

				// A count other than 1, such as 0 when the ID no longer exists, raises
				// DBConcurrencyException.
				if (DatabaseObj.Current.ExecuteNonQuery(cmd) != 1)
					throw new DBConcurrencyException();
			}
		}

		public static void Delete( ListadosRowKey objKey )
		{
			string sSQL = "DELETE FROM Listados WHERE listadoid = @listadoid";

			using ( DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand( sSQL ) )
			{
				#region Parameters
			    //// 
				////       parameter: @listadoid
				////            type: Int
				//// nullable value: False
                DatabaseObj.Current.AddInParameter(cmd, "@listadoid", DbType.Int32, objKey.ListadoID);
				#endregion

				// Deleting an ID that is not present follows the same one-row rule and throws.
				if (DatabaseObj.Current.ExecuteNonQuery(cmd) != 1)
					throw new DBConcurrencyException();
			}
		}
	}
}
