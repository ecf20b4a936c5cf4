/*
 * Maps rows of the Servicio table to ServicioRow objects and back through commands built on the
 * shared DatabaseObj.Current database object. Read copies one record by column ordinal, so the
 * SELECT lists in Get and GetList must name the 26 columns in exactly the order Read expects. Get
 * fills an object the caller already created for one servicioID, while GetList creates and appends
 * one object per row. Insert and Update bind every property as a typed parameter and send DBNull
 * for optional values that are absent. Update and Delete treat any affected-row count other than
 * one as a failure.
 */
using System;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ixsaNex.Pridabex.Biz.Data;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.DalCompact
{
	/// <summary>
	/// Class that implements the DAL for the object ServicioRow
	/// </summary>
	class ServicioRowDAL
	{
		/// <summary>
		/// Reads the fields from the IDataReader and fills the object
		/// </summary>
		/// <param name="obj">the object that will contain the data</param>
		/// <param name="dr">the IDataReader with the information</param>
		public static void Read(ServicioRow obj, IDataRecord dr)
		{

			// Ordinals 0 to 25 follow the column order of the SELECT statements in Get and
			// GetList; reordering either list without changing these indexes would put values into
			// the wrong properties or fail on a type mismatch.
			obj.ServicioID = dr.GetInt64(0);
			obj.Nombre = dr.GetString(1);
			obj.Pvp = dr.GetDecimal(2);
			obj.ImpuestoID = dr.GetInt32(3);
			obj.DepartamentoID = dr.GetInt32(4);

			// Columns 5 to 14 are optional, so each one is checked with IsDBNull before the typed
			// getter runs, and a database NULL becomes a null property.
			if (! dr.IsDBNull(5)) 
			{
				obj.CategoriaID = dr.GetInt32(5);
			}
			else
			{
				obj.CategoriaID = null;
			}

			if (! dr.IsDBNull(6)) 
			{
				obj.ClaseID = dr.GetInt32(6);
			}
			else
			{
				obj.ClaseID = null;
			}

			if (! dr.IsDBNull(7)) 
			{
				// The indexer returns object, so the blob is cast to byte[] rather than copied
				// into a buffer with GetBytes.
				obj.Foto = (byte[])dr[7];
			}
			else
			{
				obj.Foto = null;
			}

			if (! dr.IsDBNull(8)) 
			{
				// A NULL here becomes null rather than a default date, which lets callers tell a
				// missing value from a real one.
				obj.TiempoMedio = dr.GetDateTime(8);
			}
			else
			{
				obj.TiempoMedio = null;
			}

			if (! dr.IsDBNull(9)) 
			{
				obj.Descripcion = dr.GetString(9);
			}
			else
			{
				// Unlike the nullable numeric columns, a NULL description becomes string.Empty.
				// When the object is saved again, the empty string is not null, so the column is
				// written as an empty string rather than NULL.
				obj.Descripcion = string.Empty;
			}

			if (! dr.IsDBNull(10)) 
			{
				obj.Puntos = dr.GetDouble(10);
			}
			else
			{
				obj.Puntos = null;
			}

			if (! dr.IsDBNull(11)) 
			{
				obj.Comision = dr.GetDouble(11);
			}
			else
			{
				obj.Comision = null;
			}

			if (! dr.IsDBNull(12)) 
			{
				obj.PorcDescuento = dr.GetDouble(12);
			}
			else
			{
				obj.PorcDescuento = null;
			}

			if (! dr.IsDBNull(13)) 
			{
				obj.PvpMin = dr.GetDecimal(13);
			}
			else
			{
				obj.PvpMin = null;
			}

			if (! dr.IsDBNull(14)) 
			{
				obj.PvpMax = dr.GetDecimal(14);
			}
			else
			{
				obj.PvpMax = null;
			}

			// Columns 15 to 19 are read without a null check, so the reader must return a value at
			// these ordinals for every row.
			obj.Activo = dr.GetBoolean(15);
			obj.ActivarPuntos = dr.GetBoolean(16);
			obj.ActivarComision = dr.GetBoolean(17);
			obj.ActivarGenerico = dr.GetBoolean(18);
			obj.Eliminado = dr.GetBoolean(19);

			if (! dr.IsDBNull(20)) 
			{
				obj.OrdenVenta = dr.GetInt32(20);
			}
			else
			{
				obj.OrdenVenta = null;
			}

			if (! dr.IsDBNull(21)) 
			{
				obj.TagServicioCompuestoNombre1 = dr.GetString(21);
			}
			else
			{
				// The combined-service text and number columns fall back to ordinary values rather
				// than null. A NULL name becomes string.Empty and a NULL commission becomes 0.0,
				// so after Read these properties never hold null.
				obj.TagServicioCompuestoNombre1 = string.Empty;
			}

			if (! dr.IsDBNull(22)) 
			{
				obj.TagServicioCompuestoComision1 = dr.GetDouble(22);
			}
			else
			{
				obj.TagServicioCompuestoComision1 = 0.0;
			}

			if (! dr.IsDBNull(23)) 
			{
				obj.TagServicioCompuestoNombre2 = dr.GetString(23);
			}
			else
			{
				obj.TagServicioCompuestoNombre2 = string.Empty;
			}

			if (! dr.IsDBNull(24)) 
			{
				obj.ServicioCompuestoActivo = dr.GetBoolean(24);
			}
			else
			{
				// A NULL here reads as false, the same as an explicit false in the table.
				obj.ServicioCompuestoActivo = false;
			}

			// A NULL becomes null. Insert and Update also send NULL for the 2000-01-01 00:00
			// value, so that value is never read back from this column.
			if (!dr.IsDBNull(25))
			{
				obj.TiempoTransicion = dr.GetDateTime(25);
			}
			else
			{
				obj.TiempoTransicion = null;
			}

		}		

		/// <summary>
		/// Loads an instance of the class from the database
		/// </summary>
		/// <param name="objKey">Class with all the parameters to load</param>
		/// <param name="obj">Class with all the properties that will contain the data</param>
		public static void Get(ServicioRowKey objKey, ServicioRow obj)
		{
			// Column order must match the ordinals used by Read; the filter is on servicioID only.
			string sqlCommand = @"SELECT servicioID, nombre, pvp, impuestoID, departamentoID, categoriaID, claseID, foto, tiempoMedio, descripcion, puntos, comision, porcDescuento, pvpMin, pvpMax, activo, activarPuntos, activarComision, activarGenerico, eliminado, ordenVenta, tagServicioCompuestoNombre1, tagServicioCompuestoComision1, tagServicioCompuestoNombre2, servicioCompuestoActivo, tiempoTransicion FROM Servicio WHERE servicioID = @servicioID";
			using(DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlCommand))
			{
				// Only the key's ServicioID is bound; objKey must be non-null, because its
				// property is read here before the query runs.
				DatabaseObj.Current.AddInParameter(dbCommand, "@servicioid", DbType.Int64, objKey.ServicioID);
				
				using(IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCommand))
				{

					// Only the first row returned is copied into obj; any further rows are
					// ignored.
					if (dr.Read())
					{
						Read(obj, dr);
					}
					else
					{
						// No matching row is reported as an ArgumentException with no message, and
						// obj is left exactly as the caller passed it.
						throw new ArgumentException();
					}
				}
			}
		}

		/// <summary>
		/// Loads all the instances of the class.
		/// </summary>
		/// <param name="collection">Non generic collection of objects where the read objects will be pushed</param>
		public static void GetList(System.Collections.IList collection)
		{
			// Has no WHERE clause, so every row is returned, including those whose eliminado or
			// activo flags are set; any filtering is up to the caller.
			string sqlCommand = @"SELECT servicioID, nombre, pvp, impuestoID, departamentoID, categoriaID, claseID, foto, tiempoMedio, descripcion, puntos, comision, porcDescuento, pvpMin, pvpMax, activo, activarPuntos, activarComision, activarGenerico, eliminado, ordenVenta, tagServicioCompuestoNombre1, tagServicioCompuestoComision1, tagServicioCompuestoNombre2, ServicioCompuestoActivo, tiempoTransicion FROM Servicio";
			
			using(DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlCommand))
			{
				using(IDataReader dr = DatabaseObj.Current.ExecuteReader(dbCommand))
				{
					while (dr.Read())
					{
						// A new object is created for each row, so the items added to the list
						// never share state.
						ServicioRow obj2 = new ServicioRow();
						Read(obj2, dr);
						// Items are appended to whatever the collection already holds, because it
						// is not cleared first. Any IList will do, and its element type must
						// accept ServicioRow.
						collection.Add(obj2);
					}
				}
			}
		}

		/// <summary>
		/// Inserts this object to the database
		/// </summary>
		/// <param name="obj">the object to be saved</param>
		public static void Insert(ServicioRow obj)
		{
			DbCommand dbCommand;
			// servicioid comes from obj and is not generated here, so the caller must supply a key
			// that does not already exist. COALESCE supplies a fallback for the required columns
			// when their parameter is NULL, for example a null Nombre is stored as '' and a null
			// TagServicioCompuestoNombre1 as ''. The optional columns take the parameter as given,
			// so NULL stays NULL.
			string sqlCommand = @"INSERT INTO Servicio (servicioid, nombre, pvp, impuestoid, departamentoid, categoriaid, claseid, foto, tiempomedio, descripcion, puntos, comision, porcdescuento, pvpmin, pvpmax, activo, activarpuntos, activarcomision, activargenerico, eliminado, ordenventa, tagServicioCompuestoNombre1, tagServicioCompuestoComision1, tagServicioCompuestoNombre2, ServicioCompuestoActivo, tiempoTransicion) VALUES (
							COALESCE(@servicioid, '0'), COALESCE(@nombre, ''), COALESCE(@pvp, '0'), COALESCE(@impuestoid, '0'), COALESCE(@departamentoid, '0'), @categoriaid, @claseid, @foto, @tiempomedio, @descripcion, @puntos, @comision, @porcdescuento, @pvpmin, @pvpmax, COALESCE(@activo, ''), COALESCE(@activarpuntos, ''), COALESCE(@activarcomision, ''), COALESCE(@activargenerico, ''), COALESCE(@eliminado, ''), @ordenventa, COALESCE(@tagserviciocompuestonombre1, ''), COALESCE(@tagserviciocompuestocomision1, 0), COALESCE(@tagserviciocompuestonombre2, ''), COALESCE(@serviciocompuestoactivo, 0), @tiempoTransicion)";
				using(dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlCommand))
				{
					// Each AddParameter call passes, in order: DbType, size, direction, nullable flag,
					// precision, scale, no source column, DataRowVersion.Current and the value. Only
					// the value changes the stored data.
					DatabaseObj.Current.AddParameter(dbCommand, "@servicioid", DbType.Int64, 0, ParameterDirection.Input, true, 19, 0, null, DataRowVersion.Current, obj.ServicioID);
					DatabaseObj.Current.AddParameter(dbCommand, "@nombre", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Nombre);
					DatabaseObj.Current.AddParameter(dbCommand, "@pvp", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current, obj.Pvp);
					DatabaseObj.Current.AddParameter(dbCommand, "@impuestoid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.ImpuestoID);
					DatabaseObj.Current.AddParameter(dbCommand, "@departamentoid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.DepartamentoID);
					// A nullable property without a value is sent as DBNull.Value, which the database
					// stores as NULL. The cast to object is needed because both branches of the
					// conditional must have the same type.
					DatabaseObj.Current.AddParameter(dbCommand, "@categoriaid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, 
						(obj.CategoriaID == null) ? DBNull.Value : (object)obj.CategoriaID);
					DatabaseObj.Current.AddParameter(dbCommand, "@claseid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, 
						(obj.ClaseID == null) ? DBNull.Value : (object)obj.ClaseID);
					DatabaseObj.Current.AddParameter(dbCommand, "@foto", DbType.Binary, Biz.Consts.MAX_IMAGE_SIZE, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, 
						(obj.Foto == null) ? DBNull.Value : (object)obj.Foto);
					DatabaseObj.Current.AddParameter(dbCommand, "@tiempomedio", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, 
						(obj.TiempoMedio == null) ? DBNull.Value : (object)obj.TiempoMedio);
					DatabaseObj.Current.AddParameter(dbCommand, "@descripcion", DbType.String, 1073741823, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, 
						(obj.Descripcion == null) ? DBNull.Value : (object)obj.Descripcion);
					// Here the same null-to-DBNull mapping is written with HasValue instead of a
					// comparison with null; both forms send NULL for an empty value.
					DatabaseObj.Current.AddParameter(dbCommand, "@puntos", DbType.Double, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.Puntos.HasValue ? (object)obj.Puntos : System.DBNull.Value);
					DatabaseObj.Current.AddParameter(dbCommand, "@comision", DbType.Double, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.Comision.HasValue ? (object)obj.Comision : System.DBNull.Value);
					DatabaseObj.Current.AddParameter(dbCommand, "@porcdescuento", DbType.Double, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.PorcDescuento.HasValue ? (object)obj.PorcDescuento : System.DBNull.Value);
					DatabaseObj.Current.AddParameter(dbCommand, "@pvpmin", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current, obj.PvpMin.HasValue ? (object)obj.PvpMin : System.DBNull.Value);
					DatabaseObj.Current.AddParameter(dbCommand, "@pvpmax", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current, obj.PvpMax.HasValue ? (object)obj.PvpMax : System.DBNull.Value);
					// The flags are passed straight through with no null mapping.
					DatabaseObj.Current.AddParameter(dbCommand, "@activo", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Activo);
					DatabaseObj.Current.AddParameter(dbCommand, "@activarpuntos", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.ActivarPuntos);
					DatabaseObj.Current.AddParameter(dbCommand, "@activarcomision", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.ActivarComision);
					DatabaseObj.Current.AddParameter(dbCommand, "@activargenerico", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.ActivarGenerico);
					DatabaseObj.Current.AddParameter(dbCommand, "@eliminado", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Eliminado);
					DatabaseObj.Current.AddParameter(dbCommand, "@ordenventa", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, 
						(obj.OrdenVenta == null) ? DBNull.Value : (object)obj.OrdenVenta);
					// The combined-service values are bound as they are. A null name reaches COALESCE
					// in the SQL and is stored as ''.
					DatabaseObj.Current.AddParameter(dbCommand, "@tagserviciocompuestonombre1", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.TagServicioCompuestoNombre1);	
					DatabaseObj.Current.AddParameter(dbCommand, "@tagserviciocompuestocomision1", DbType.Double, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.TagServicioCompuestoComision1);		
					DatabaseObj.Current.AddParameter(dbCommand, "@tagserviciocompuestonombre2", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.TagServicioCompuestoNombre2);	
					DatabaseObj.Current.AddParameter(dbCommand, "@serviciocompuestoactivo", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.ServicioCompuestoActivo);	
					// Sends NULL both when TiempoTransicion has no value and when it equals exactly
					// 2000-01-01 00:00:00, because adding the ticks of a zero TimeSpan changes
					// nothing. For example, 2000-01-01 00:15 is stored as it is, 2000-01-01 00:00 is
					// stored as NULL, and a later Read returns null for it.
					DatabaseObj.Current.AddParameter(dbCommand, "@tiempoTransicion", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current,
							(obj.TiempoTransicion.HasValue && !(obj.TiempoTransicion == new DateTime(2000, 01, 01).AddTicks(new TimeSpan(0, 0, 0).Ticks))) ? obj.TiempoTransicion : (object)System.DBNull.Value);
					// The affected-row count is not checked here, unlike Update and Delete; any
					// failure comes from the database as an exception.
					DatabaseObj.Current.ExecuteNonQuery(dbCommand);
				}

		}

		/// <summary>
		/// Updates this object to the database
		/// </summary>
		/// <param name="obj">the object to be updated</param>
		public static void Update(ServicioRow obj)
		{
			// Every column except the key is overwritten from obj, so obj should be fully loaded,
			// for example by Get, before it is changed and passed here. A ServicioRow whose Foto
			// was left null would clear the stored photo to NULL. As in Insert, a null OrdenVenta
			// is stored as NULL.
			string sqlCommand = @"UPDATE Servicio SET 
                            nombre = COALESCE(@nombre,''), 
                            pvp = COALESCE(@pvp,''), 
                            impuestoid = COALESCE(@impuestoid,'0'), 
                            departamentoid = COALESCE(@departamentoid,'0'), 
                            categoriaid = @categoriaid, 
                            claseid = @claseid, 
                            foto = @foto, 
                            tiempomedio = @tiempomedio, 
                            descripcion = @descripcion, 
                            puntos = @puntos, 
                            comision = @comision, 
                            porcdescuento = @porcdescuento, 
                            pvpmin = @pvpmin, 
                            pvpmax = @pvpmax, 
                            activo = COALESCE(@activo,'0'), 
                            activarpuntos = COALESCE(@activarpuntos,''), 
                            activarcomision = COALESCE(@activarcomision,''), 
                            activargenerico = COALESCE(@activargenerico,''), 
                            eliminado = COALESCE(@eliminado,''), 
                            ordenventa = @ordenventa,
                            tagServicioCompuestoNombre1 = COALESCE(@tagserviciocompuestonombre1,''), 
                            tagServicioCompuestoComision1 = COALESCE(@tagserviciocompuestocomision1,''), 
                            tagServicioCompuestoNombre2 = COALESCE(@tagserviciocompuestonombre2,''), 
                            ServicioCompuestoActivo = COALESCE(@serviciocompuestoactivo,''),
                            tiempoTransicion = @tiempoTransicion
                        WHERE servicioid = @servicioid";
                using(DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlCommand))
                {
                    // servicioid is used only in the WHERE clause to pick the row; the key itself
                    // is never changed by this statement.
                    DatabaseObj.Current.AddParameter(dbCommand, "@servicioid", DbType.Int64, 0, ParameterDirection.Input, true, 19, 0, null, DataRowVersion.Current, obj.ServicioID);
                    DatabaseObj.Current.AddParameter(dbCommand, "@nombre", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Nombre);
                    DatabaseObj.Current.AddParameter(dbCommand, "@pvp", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current, obj.Pvp);
                    DatabaseObj.Current.AddParameter(dbCommand, "@impuestoid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.ImpuestoID);
                    DatabaseObj.Current.AddParameter(dbCommand, "@departamentoid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.DepartamentoID);
                    DatabaseObj.Current.AddParameter(dbCommand, "@categoriaid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, 
					(obj.CategoriaID == null) ? DBNull.Value : (object)obj.CategoriaID);
                    DatabaseObj.Current.AddParameter(dbCommand, "@claseid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, 
					(obj.ClaseID == null) ? DBNull.Value : (object)obj.ClaseID);
                    DatabaseObj.Current.AddParameter(dbCommand, "@foto", DbType.Binary, Biz.Consts.MAX_IMAGE_SIZE, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, 
					(obj.Foto == null) ? DBNull.Value : (object)obj.Foto);
                    DatabaseObj.Current.AddParameter(dbCommand, "@tiempomedio", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, 
					(obj.TiempoMedio == null) ? DBNull.Value : (object)obj.TiempoMedio);
                    // Sends DBNull only when Descripcion is null; an empty string is written as an
                    // empty string.
                    DatabaseObj.Current.AddParameter(dbCommand, "@descripcion", DbType.String, 1073741823, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, 
					(obj.Descripcion == null) ? DBNull.Value : (object)obj.Descripcion);
                    DatabaseObj.Current.AddParameter(dbCommand, "@puntos", DbType.Double, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.Puntos.HasValue ? (object)obj.Puntos : System.DBNull.Value);
                    DatabaseObj.Current.AddParameter(dbCommand, "@comision", DbType.Double, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.Comision.HasValue ? (object)obj.Comision : System.DBNull.Value);
                    DatabaseObj.Current.AddParameter(dbCommand, "@porcdescuento", DbType.Double, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.PorcDescuento.HasValue ? (object)obj.PorcDescuento : System.DBNull.Value);
                    DatabaseObj.Current.AddParameter(dbCommand, "@pvpmin", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current, obj.PvpMin.HasValue ? (object)obj.PvpMin : System.DBNull.Value);
                    DatabaseObj.Current.AddParameter(dbCommand, "@pvpmax", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current, obj.PvpMax.HasValue ? (object)obj.PvpMax : System.DBNull.Value);
                    DatabaseObj.Current.AddParameter(dbCommand, "@activo", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Activo);
                    DatabaseObj.Current.AddParameter(dbCommand, "@activarpuntos", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.ActivarPuntos);
                    DatabaseObj.Current.AddParameter(dbCommand, "@activarcomision", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.ActivarComision);
                    DatabaseObj.Current.AddParameter(dbCommand, "@activargenerico", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.ActivarGenerico);
                    DatabaseObj.Current.AddParameter(dbCommand, "@eliminado", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Eliminado);
                    DatabaseObj.Current.AddParameter(dbCommand, "@ordenventa", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, 
					(obj.OrdenVenta == null) ? DBNull.Value : (object)obj.OrdenVenta);
                    DatabaseObj.Current.AddParameter(dbCommand, "@tagserviciocompuestonombre1", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.TagServicioCompuestoNombre1);	
                    DatabaseObj.Current.AddParameter(dbCommand, "@tagserviciocompuestocomision1", DbType.Double, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.TagServicioCompuestoComision1);		
                    DatabaseObj.Current.AddParameter(dbCommand, "@tagserviciocompuestonombre2", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.TagServicioCompuestoNombre2);	
                    DatabaseObj.Current.AddParameter(dbCommand, "@serviciocompuestoactivo", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.ServicioCompuestoActivo);	
                    // Uses the same rule as Insert: no value, or exactly 2000-01-01 00:00:00, is
                    // stored as NULL.
                    DatabaseObj.Current.AddParameter(dbCommand, "@tiempoTransicion", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current,
						(obj.TiempoTransicion.HasValue && !(obj.TiempoTransicion == new DateTime(2000, 01, 01).AddTicks(new TimeSpan(0, 0, 0).Ticks))) ? obj.TiempoTransicion : (object)System.DBNull.Value);
                    // ExecuteNonQuery returns the number of rows the UPDATE touched, which the
                    // next check relies on.
                    int result = DatabaseObj.Current.ExecuteNonQuery(dbCommand);

                    // Zero means no row has this servicioID; more than one would mean the key
                    // matched several rows. Both cases end with an exception instead of a silent
                    // success.
                    if (result != 1) 
                    {
                        // The exception is raised after the statement has run. If more than one
                        // row matched, they have already been written unless the caller wraps the
                        // call in a transaction.
                        throw new DBConcurrencyException();
                    }
                }
		}

		/// <summary>
		/// Deletes an instance of the class from the database
		/// </summary>
		/// <param name="objKey">Class with all the parameters needed to load the Class</param>
		public static void Delete(ServicioRowKey objKey)
		{
			// Removes the row itself from the table. This is separate from the eliminado flag,
			// which Update can set while keeping the row.
			string sqlCommand = @"DELETE FROM Servicio WHERE servicioid = @servicioid";
			using(DbCommand dbCommand = DatabaseObj.Current.GetSqlStringCommand(sqlCommand))
			{
				DatabaseObj.Current.AddInParameter(dbCommand, "@servicioid", DbType.Int64, objKey.ServicioID);
				// The row count is checked the same way as in Update, so deleting a servicioID
				// that does not exist raises an error instead of doing nothing.
				int result = DatabaseObj.Current.ExecuteNonQuery(dbCommand);

				if (result != 1) 
				{
					// Reached when the row was already gone or the key matched more than one row;
					// in the second case the rows have already been removed.
					throw new DBConcurrencyException();
				}
			}
		}
	}
}
