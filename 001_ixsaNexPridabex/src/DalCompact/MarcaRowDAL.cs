/*
 * Maps rows of the Marca table to MarcaRow objects and back through static methods, each of which
 * builds one command on DatabaseObj.Current and disposes it before returning. Get and GetList both
 * pass every fetched row through Read, so the column order in their SELECT lists must match the
 * ordinals Read uses. Insert and Update bind the same four values, sending Foto as DBNull when it
 * is absent. Update and Delete demand that exactly one row be touched. Brand keys are Guids the
 * caller supplies, so Insert reads nothing back.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;

using ixsaNex.Pridabex.Biz.Data;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.DalCompact
{
	internal class MarcaRowDAL
	{
		/// <summary>
		/// Copies one record into obj by position: 0 key, 1 name, 2 image, 3 description. A NULL
		/// image becomes a null array, and Insert and Update turn that back into DBNull, so a
		/// missing photo round-trips. Name and description are read with GetString, which throws on
		/// NULL; the writes in this class store empty text instead of NULL for them.
		/// </summary>
		public static void Read( MarcaRow obj, IDataRecord dr )
		{
			obj.MarcaID = dr.GetGuid( 0 );
			obj.Nombre = dr.GetString( 1 );
			obj.Foto = !dr.IsDBNull( 2 ) ? (byte[])dr[ 2 ] : null;
			obj.Descripcion = dr.GetString( 3 );
		}

		/// <summary>
		/// Fills the caller's obj in place rather than returning a new one. When no row has the key
		/// it throws ArgumentException, so callers that treat absence as normal must catch it.
		/// </summary>
		public static void Get( MarcaRowKey objKey, MarcaRow obj )
		{
			string sSQL = "SELECT marcaID, nombre, foto, descripcion FROM Marca WHERE marcaID = @marcaID";

			using ( DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand( sSQL ) )
			{
				#region Parameters
			    //// 
				////       parameter: @marcaid
				////            type: Guid
				//// nullable value: False
                DatabaseObj.Current.AddInParameter(cmd, "@marcaid", DbType.Guid, objKey.MarcaID);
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
		/// Appends one new MarcaRow per table row to the caller's collection without clearing it
		/// first. For example, a list holding 2 items and a table of 3 brands ends with 5 items,
		/// and an empty table leaves the list unchanged. No ORDER BY is given, so the order is
		/// whatever the database returns.
		/// </summary>
		public static void GetList( IList collection )
		{
			string sSQL = "SELECT marcaID, nombre, foto, descripcion FROM Marca";

			using ( DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand( sSQL ) )
			{
				using ( IDataReader dr = DatabaseObj.Current.ExecuteReader( cmd ) )
				{
					while (dr.Read())
					{
						MarcaRow obj = new MarcaRow();
						Read(obj, dr);
						collection.Add(obj);
					}
				}
			}
		}

		/// <summary>
		/// The caller must set MarcaID before calling, because the key is written from obj and
		/// nothing is read back after the insert.
		/// </summary>
		public static void Insert( MarcaRow obj )
		{
			#region SQL Insert
			string sSQL = "INSERT INTO Marca (marcaid, nombre, foto, descripcion) VALUES (COALESCE(@marcaid, ''), COALESCE(@nombre, ''), @foto, COALESCE(@descripcion, ''))";
			#endregion

			using ( DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand( sSQL ) )
			{
				#region Parameters
			    #region Guid parameters
                //// 
				////       parameter: @marcaid
				////            type: Guid
                //// nullable value: False
                DatabaseObj.Current.AddParameter(cmd, "@marcaid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.MarcaID);
                #endregion
                #region String parameters
                //// 
                ////       parameter: @nombre
                ////            type: String
                //// nullable value: False
                DatabaseObj.Current.AddParameter(cmd, "@nombre", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Nombre);
                #endregion
                #region Nullable Image parameters
                //// 
                ////       parameter: @foto
                ////            type: Image
                //// nullable value: True
                DatabaseObj.Current.AddParameter(cmd, "@foto", DbType.Binary, Biz.Consts.MAX_IMAGE_SIZE, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (obj.Foto == null) ? DBNull.Value : (object)obj.Foto);
                #endregion
                #region String parameters
                //// 
                ////       parameter: @descripcion
                ////            type: String
                //// nullable value: False
                DatabaseObj.Current.AddParameter(cmd, "@descripcion", DbType.String, 250, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Descripcion);
                #endregion
				#endregion

				// The affected count is not checked here, so any database error surfaces only as
				// the exception this call throws.
				DatabaseObj.Current.ExecuteNonQuery( cmd );
			}
		}

		/// <summary>
		/// Overwrites name, photo and description of the row with obj's key; a null Foto clears the
		/// stored image because it is sent as DBNull.
		/// </summary>
		public static void Update( MarcaRow obj )
		{
			string sSQL = "UPDATE Marca SET nombre = COALESCE(@nombre,''), foto = @foto, descripcion = COALESCE(@descripcion,'') WHERE marcaid = @marcaid";

			using ( DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand( sSQL ) )
			{
				#region Parameters
                #region Guid parameters
                //// 
                ////       parameter: @marcaid
                ////            type: Guid
                //// nullable value: False
                DatabaseObj.Current.AddParameter(cmd, "@marcaid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.MarcaID);
                #endregion
                #region String parameters
                //// 
                ////       parameter: @nombre
                ////            type: String
                //// nullable value: False
                DatabaseObj.Current.AddParameter(cmd, "@nombre", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Nombre);
                #endregion
                #region Nullable Image parameters
                //// 
                ////       parameter: @foto
                ////            type: Image
                //// nullable value: True
                DatabaseObj.Current.AddParameter(cmd, "@foto", DbType.Binary, Biz.Consts.MAX_IMAGE_SIZE, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (obj.Foto == null) ? DBNull.Value : (object)obj.Foto);
                #endregion
                #region String parameters
                //// 
                ////       parameter: @descripcion
                ////            type: String
                //// nullable value: False
                DatabaseObj.Current.AddParameter(cmd, "@descripcion", DbType.String, 250, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Descripcion);
                #endregion
				#endregion

				// Exactly one row must change. A count of 0 means no row had this key, for
				// instance after another caller deleted it, and is reported as
				// DBConcurrencyException.
				if (DatabaseObj.Current.ExecuteNonQuery(cmd) != 1)
					throw new DBConcurrencyException();
			}
		}

		public static void Delete( MarcaRowKey objKey )
		{
			string sSQL = "DELETE FROM Marca WHERE marcaid = @marcaid";

			using ( DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand( sSQL ) )
			{
				#region Parameters
			    //// 
				////       parameter: @marcaid
				////            type: Guid
				//// nullable value: False
                DatabaseObj.Current.AddInParameter(cmd, "@marcaid", DbType.Guid, objKey.MarcaID);
				#endregion

				// As in Update, deleting a key that is already gone raises DBConcurrencyException
				// rather than passing silently.
				if (DatabaseObj.Current.ExecuteNonQuery(cmd) != 1)
					throw new DBConcurrencyException();
			}
		}
	}
}
