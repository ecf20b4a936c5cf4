/*
 * Maps EmpleadoAsistencia attendance rows to EmpleadoAsistenciaRow objects using parameterized
 * commands on the shared DatabaseObj.Current database. Read holds the column mapping used by Get
 * and GetList, so both SELECT lists must keep the same four columns in the same order. Insert and
 * Update bind the employee GUID and the entry and exit times, and a NULL exit time marks a record
 * with no clock-out yet. GetLastRecord reads its row inline instead of through Read, and it
 * returns null rather than throwing when nothing matches.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.Data.SqlClient;
using ixsaNex.Pridabex.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ixsaNex.Pridabex.Data.Entities;
using ixsaNex.Pridabex.Biz.Data;

namespace ixsaNex.Pridabex.DalCompact
{
	/// <summary>
	/// Data Access logic for <see cref="EmpleadoAsistenciaRow"/>
	/// </summary>
	internal class EmpleadoAsistenciaRowDAL
	{

		#region Factory Constructors

		/// <summary>
		/// Reads a EmpleadoAsistenciaRow from an open IDataReader
		/// </summary>
		/// <param name="obj">EmpleadoAsistenciaRow instance</param>
		/// <param name="dr">open IDataReader positioned to read the row</param>
		public static void Read(EmpleadoAsistenciaRow obj, IDataRecord dr)
		{
			obj.EmpleadoAsistenciaID = dr.GetInt32(0);
			obj.EmpleadoID = dr.GetGuid(1);
			obj.FechaEntrada = dr.GetDateTime(2);
			// FechaSalida is set to null explicitly rather than left alone. This keeps a reused
			// object that held an earlier record from carrying over an old exit time.
			if (!dr.IsDBNull(3))
				obj.FechaSalida = dr.GetDateTime(3);
			else
				obj.FechaSalida = null;
		}

		#endregion

		#region Get Methods
		/// <summary>
		/// Retrieves an instance of EmpleadoAsistenciaRow via EmpleadoAsistenciaRowKey
		/// </summary>
		/// <param name="obj">EmpleadoAsistenciaRow instance</param>
		/// <param name="objKey">EmpleadoAsistenciaRowKey instance</param>
		public static void Get(EmpleadoAsistenciaRowKey objKey, EmpleadoAsistenciaRow obj)
		{
			string sqlQuery = "SELECT empleadoAsistenciaID, empleadoID, fechaEntrada, fechaSalida " +
 "FROM EmpleadoAsistencia " +
 "WHERE empleadoAsistenciaID = @empleadoAsistenciaid";

			using(DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlQuery))
			{
				DatabaseObj.Current.AddInParameter(dbCommand, "@empleadoAsistenciaid", DbType.Int32, objKey.EmpleadoAsistenciaID);

				using(IDataReader R = DatabaseObj.Current.ExecuteReader(dbCommand))
				{
					// Only the first matching row is read; a missing ID raises ArgumentException
					// and leaves obj as it was.
					if (R.Read())
					{
						Read(obj, R);
						return;
					}
					else
						throw new ArgumentException();
				}
			}
		}

		/// <summary>
		/// Retrieves all data
		/// </summary>
		/// <param name="collection">collection to load</param>
		public static void GetList(IList collection)
		{
			string sqlQuery = "SELECT empleadoAsistenciaID, empleadoID, fechaEntrada, fechaSalida FROM EmpleadoAsistencia";


			using(DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlQuery))
			{
				using(IDataReader R = DatabaseObj.Current.ExecuteReader(dbCommand))
				{
					// Each row becomes a new object appended to the collection; existing items are
					// kept and an empty table adds nothing.
					while (R.Read())
					{
						EmpleadoAsistenciaRow obj = new EmpleadoAsistenciaRow();
						Read(obj, R);
						collection.Add(obj);
					}
				}
			}
		}

		#endregion

		#region Insert, Update & Delete Methods

		/// <summary>
		/// Inserts an instance of EmpleadoAsistenciaRow to back end database
		/// </summary>
		/// <param name="obj">EmpleadoAsistenciaRow instance</param>
		public static void Insert(EmpleadoAsistenciaRow obj)
		{
			// The ID column is omitted so the database generates it. Unlike
			// TipoHorarioRowDAL.Insert, the new ID is not read back, so obj.EmpleadoAsistenciaID
			// keeps whatever value it had.
			string sqlQuery = "INSERT INTO EmpleadoAsistencia ( empleadoID, fechaEntrada, fechaSalida) " +
 "VALUES ( @empleadoid, @fechaentrada, @fechasalida)";
			
            
            
            using(DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlQuery))
			{
				DatabaseObj.Current.AddParameter(dbCommand, "@empleadoid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Current, obj.EmpleadoID);
				DatabaseObj.Current.AddParameter(dbCommand, "@fechaentrada", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Current, obj.FechaEntrada);
				DatabaseObj.Current.AddParameter(dbCommand, "@fechasalida", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Current, obj.FechaSalida);
				DatabaseObj.Current.ExecuteNonQuery(dbCommand);
			}
		}

		/// <summary>
		/// Updates an instance of EmpleadoAsistenciaRow to back end database
		/// </summary>
		/// <param name="obj">EmpleadoAsistenciaRow instance</param>
		public static void Update(EmpleadoAsistenciaRow obj)
		{
			// All three data columns are overwritten, so the caller must supply the full record,
			// not only a changed exit time.
			string sqlQuery = "UPDATE EmpleadoAsistencia SET " +
 "empleadoID = @empleadoid, " +
 "fechaEntrada = @fechaentrada, " +
 "fechaSalida = @fechasalida " +
 "WHERE empleadoAsistenciaID = @empleadoasistenciaid" +
 "";


			using(DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlQuery))
			{
				DatabaseObj.Current.AddParameter(dbCommand, "@empleadoasistenciaid", DbType.Int32, 0, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Current, obj.EmpleadoAsistenciaID);
				DatabaseObj.Current.AddParameter(dbCommand, "@empleadoid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Current, obj.EmpleadoID);
				DatabaseObj.Current.AddParameter(dbCommand, "@fechaentrada", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Current, obj.FechaEntrada);
				DatabaseObj.Current.AddParameter(dbCommand, "@fechasalida", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, "", DataRowVersion.Current, obj.FechaSalida);
				// Any count other than one changed row, such as zero for an ID that no longer
				// exists, raises DBConcurrencyException.
				if (DatabaseObj.Current.ExecuteNonQuery(dbCommand) != 1)
					throw new DBConcurrencyException();
			}
		}
		#endregion

        #region TextBase methods
        public static EmpleadoAsistenciaRow GetLastRecord(EmpleadoRowKey key)
        {
            // Stays null when the employee has no attendance rows, which is how callers learn
            // there is no record.
            EmpleadoAsistenciaRow obj = null;
            // Sorting by fechaEntrada descending and taking one row yields the employee's latest
            // clock-in. For example, entries at 08:00 and 14:00 on the same day return the 14:00
            // record. Rows with the same fechaEntrada come back in no fixed order.
            string sqlQuery = @"SELECT TOP (1) empleadoAsistenciaID, empleadoID, fechaEntrada, fechaSalida 
                  FROM EmpleadoAsistencia 
                  WHERE empleadoID=@empleadoID
                  ORDER BY fechaEntrada DESC";

            using (DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlQuery))
            {
                DatabaseObj.Current.AddInParameter(dbCommand, "@empleadoID", DbType.Guid, key.EmpleadoID);

                using (IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCommand))
                {
                    if (dr.Read())
                    {
                        obj = new EmpleadoAsistenciaRow();

                        obj.EmpleadoAsistenciaID = dr.GetInt32(0);
                        obj.EmpleadoID = dr.GetGuid(1);
                        obj.FechaEntrada = dr.GetDateTime(2);
                        // When the exit time is NULL the property is not assigned and keeps the
                        // default of a freshly constructed object.
                        if (!dr.IsDBNull(3))
                            obj.FechaSalida = dr.GetDateTime(3);
                    }
                }
            }

            return obj;
        }
        #endregion
    }
}
