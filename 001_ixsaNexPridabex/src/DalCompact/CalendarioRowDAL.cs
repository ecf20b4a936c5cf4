/*
 * Maps days of the Calendario table to CalendarioRow objects over DatabaseObj.Current. Each day is
 * identified by its date value and carries a schedule type ID, an optional description and the
 * Automatico flag. Get and GetList pass records to Read in the fixed column order fecha,
 * tipoHorarioID, descripcion, automatico. Because the key is the date the caller supplies, Insert
 * has nothing generated to copy back, while Update and Delete still require exactly one affected
 * row.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using ixsaNex.Pridabex.Biz.Data;
using ixsaNex.Pridabex.Biz;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.DalCompact
{
	internal class CalendarioRowDAL
	{
		#region Methods

		/// <summary>
		/// Descripcion is the only column checked for NULL, and DBNull becomes a null string. The
		/// other three columns are read directly by position.
		/// </summary>
		public static void Read(CalendarioRow obj, IDataRecord dr)
		{	
			obj.Fecha = dr.GetDateTime(0);
			obj.TipoHorarioID = dr.GetInt32(1);
			obj.Descripcion = dr.IsDBNull(2) ? null : dr.GetString(2);
			obj.Automatico = dr.GetBoolean(3);
		}

		/// <summary>
		/// Looks up the day by exact DateTime equality, so a key whose time part differs from the
		/// stored value finds no row and ArgumentException is thrown.
		/// </summary>
		public static void Get(CalendarioRowKey objKey, CalendarioRow obj)
		{
			const string sql = 
				@"SELECT fecha, tipoHorarioID, descripcion, automatico FROM Calendario WHERE fecha = @fecha";
			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sql))
			{
				DatabaseObj.Current.AddInParameter(dbCommand, "@fecha", DbType.DateTime, objKey.Fecha);
				using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCommand))
				{
					if (dr.Read()) 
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

		/// <summary>
		/// Appends every calendar day to collection in database order without clearing it first.
		/// </summary>
		public static void GetList(IList collection)
		{
			const string sql = 
				@"SELECT fecha, tipoHorarioID, descripcion, automatico FROM Calendario";
			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sql))
			{
				using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCommand))
				{
					while (dr.Read())
					{
						CalendarioRow obj = new CalendarioRow();
						Read(obj, dr);
						collection.Add(obj);
					}
				}
			}
		}

		/// <summary>
		/// Stores a new day using obj.Fecha as its key; nothing is read back onto obj afterwards.
		/// </summary>
		public static void Insert(CalendarioRow obj)
		{
			using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand("INSERT INTO Calendario (fecha, tipohorarioid, descripcion, automatico) VALUES (COALESCE(@fecha, ''), COALESCE(@tipohorarioid, '0'), @descripcion, COALESCE(@automatico, ''))"))
			{

				DatabaseObj.Current.AddParameter(cmd, "@fecha", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, obj.Fecha);
				DatabaseObj.Current.AddParameter(cmd, "@tipohorarioid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, System.Data.DataRowVersion.Current, obj.TipoHorarioID);
				// A null Descripcion is sent as DBNull, so the column holds NULL, which Read maps back
				// to null.
				DatabaseObj.Current.AddParameter(cmd, "@descripcion", System.Data.DbType.String, 0x3FFFFFFF, System.Data.ParameterDirection.Input, true, (byte) 0, (byte) 0, null, System.Data.DataRowVersion.Current, ((obj.Descripcion == null) ? System.DBNull.Value : (object)obj.Descripcion));
				DatabaseObj.Current.AddParameter(cmd, "@automatico", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, obj.Automatico);

				DatabaseObj.Current.ExecuteNonQuery(cmd);
			}
        }

		/// <summary>
		/// Changes the schedule type, description and flag of the day matching obj.Fecha. The date
		/// itself cannot be changed this way, so moving a day to another date takes a Delete
		/// followed by an Insert.
		/// </summary>
		public static void Update(CalendarioRow obj)
		{
			const string sql = 
				@"UPDATE Calendario SET tipohorarioid = COALESCE(@tipohorarioid,''), descripcion = @descripcion, automatico = COALESCE(@automatico,'') WHERE fecha = @fecha";
			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sql))
			{
				DatabaseObj.Current.AddParameter(dbCommand, "@fecha", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, obj.Fecha);
				DatabaseObj.Current.AddParameter(dbCommand, "@tipohorarioid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, System.Data.DataRowVersion.Current, obj.TipoHorarioID);
				DatabaseObj.Current.AddParameter(dbCommand, "@descripcion", System.Data.DbType.String, 0x3FFFFFFF, System.Data.ParameterDirection.Input, true, (byte) 0, (byte) 0, null, System.Data.DataRowVersion.Current, ((obj.Descripcion == null) ? System.DBNull.Value : (object)obj.Descripcion));
				DatabaseObj.Current.AddParameter(dbCommand, "@automatico", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, System.Data.DataRowVersion.Current, obj.Automatico);

				// A date with no stored day makes ExecuteNonQuery return 0, which raises
				// DBConcurrencyException.
				if (DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1)
				{
					throw new DBConcurrencyException();
				}
			}
		}

		/// <summary>
		/// Removes the day whose date equals the key exactly. If 0 rows are deleted, for instance
		/// for a date that was never inserted, it throws DBConcurrencyException.
		/// </summary>
		public static void Delete(CalendarioRowKey objKey)
		{
			const string sql = 
				@"DELETE FROM Calendario WHERE fecha = @fecha";
			using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sql))
			{
				DatabaseObj.Current.AddInParameter(dbCommand, "@fecha", DbType.DateTime, objKey.Fecha);

				if (DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1)
				{
					throw new DBConcurrencyException();
				}
			}
		}

		#endregion
	}
}
