/*
 * Maps rows of the Cliente table to ClienteRow objects and back through plain SQL text commands
 * created on DatabaseObj.Current. Get and GetList run the same 38-column SELECT and pass each row
 * to Read, which copies columns by position, so the column lists in those queries and the ordinals
 * in Read must stay in the same order. Insert and Update bind every ClienteRow property as a
 * parameter: empty nullable values become DBNull, and COALESCE in the SQL fills defaults for
 * several columns. Update and Delete require exactly one affected row and throw
 * DBConcurrencyException otherwise. Get throws ArgumentException when the key matches nothing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Text;

using Microsoft.Practices.EnterpriseLibrary.Data;

using ixsaNex.Pridabex.Biz.Data;
using ixsaNex.Pridabex.Data.Entities;


//NOTA: Cuidadin lo que se toca

namespace ixsaNex.Pridabex.DalCompact
{
	#region ClienteRowDAL
	
	/// <summary>
	/// Este objeto es el encargado de llevar a cabo el acceso a datos de ClienteRow
	/// </summary>
	internal class ClienteRowDAL
    {
    	/// <summary>
    	/// Este método se encarga de cargar el objeto desde una fuente de datos DataReader
    	/// </summary>
        public static void Read(ClienteRow obj, IDataRecord dr)
    	{
    		// Columns are read by ordinal, not by name, so ordinal 0 must be clienteID and so on
    		// through 37 for recomendadoPor, exactly as listed in the SELECT of Get and GetList.
    		// Adding or reordering a column there without changing these indexes shifts every
    		// later value. Fields fetched with a plain GetX and no IsDBNull check (the id, names,
    		// contact strings, activo, eliminado, sexo, FechaCreacion) assume the column is never
    		// NULL, and a NULL there makes the reader throw instead of giving a default.
    		obj.ClienteID  = dr.GetGuid(0);
    		obj.Nombre  = dr.GetString(1);
    		obj.Apellidos  = dr.GetString(2);
    		obj.Nif  = dr.GetString(3);
    		// Nullable columns are checked with IsDBNull first. For a row whose fechaNacimiento is
    		// NULL, FechaNacimiento becomes null, and for a stored date it holds that DateTime.
    		obj.FechaNacimiento  = dr.IsDBNull(4) ? (DateTime?) null : dr.GetDateTime(4);
    		obj.TelefonoFijo  = dr.GetString(5);
    		obj.TelefonoMovil  = dr.GetString(6);
    		obj.Email  = dr.GetString(7);
    		obj.Domicilio  = dr.GetString(8);
    		obj.Poblacion  = dr.GetString(9);
    		obj.Cp  = dr.GetString(10);
    		obj.Provincia  = dr.GetString(11);
    		// Saldo is read as decimal, matching the Currency parameter with scale 4 that Insert
    		// and Update send.
    		obj.Saldo  = dr.IsDBNull(12) ? (Decimal?) null : dr.GetDecimal(12);
    		obj.DeseaComunicacion  = dr.IsDBNull(13) ? (Boolean?) null : dr.GetBoolean(13);
    		// Optional text columns such as observaciones and codigo come back as a null string
    		// when NULL, unlike the contact fields above, which are read without a check.
    		obj.Observaciones  = dr.IsDBNull(14) ? (String)  null : dr.GetString(14);
    		obj.AccesoWeb  = dr.IsDBNull(15) ? (Boolean?) null : dr.GetBoolean(15);
    		obj.PorcDescuentoProducto  = dr.IsDBNull(16) ? (Double?) null : dr.GetDouble(16);
    		obj.PorcDescuentoServicio  = dr.IsDBNull(17) ? (Double?) null : dr.GetDouble(17);
    		obj.Puntos  = dr.IsDBNull(18) ? (Double?) null : dr.GetDouble(18);
    		obj.Codigo  = dr.IsDBNull(19) ? (String)  null : dr.GetString(19);
    		// Activo, Eliminado and Sexo are read as non-nullable booleans; Insert and Update
    		// always bind them from plain bool properties, so rows written here never hold NULL in
    		// them.
    		obj.Activo  = dr.GetBoolean(20);
    		obj.Eliminado  = dr.GetBoolean(21);
    		obj.Sexo  = dr.GetBoolean(22);
    		obj.FacebookID  = dr.IsDBNull(23) ? (String)  null : dr.GetString(23);
    		obj.FacebookLinked  = dr.IsDBNull(24) ? (Boolean?) null : dr.GetBoolean(24);
    		obj.FacebookInvitation  = dr.IsDBNull(25) ? (DateTime?) null : dr.GetDateTime(25);
    		obj.TwitterID  = dr.IsDBNull(26) ? (String)  null : dr.GetString(26);
    		obj.TwitterLinked  = dr.IsDBNull(27) ? (Boolean?) null : dr.GetBoolean(27);
    		obj.TwitterInvitation  = dr.IsDBNull(28) ? (DateTime?) null : dr.GetDateTime(28);
    		// LimiteCredito is read with GetFloat into a Single?, so the column must hold a
    		// single-precision real value for this cast to succeed.
    		obj.LimiteCredito  = dr.IsDBNull(29) ? (Single?) null : dr.GetFloat(29);
    		// FechaCreacion has no null check, so every row needs a creation date; Insert
    		// COALESCEs it in SQL and always binds a value.
    		obj.FechaCreacion  = dr.GetDateTime(30);
    		obj.Puntuacion  = dr.IsDBNull(31) ? (Int32?) null : dr.GetInt32(31);
    		obj.ClienteGrupoID  = dr.IsDBNull(32) ? (Int32?) null : dr.GetInt32(32);
    		obj.EnviarEmail  = dr.IsDBNull(33) ? (Boolean?) null : dr.GetBoolean(33);
    		obj.EnviarSMS  = dr.IsDBNull(34) ? (Boolean?) null : dr.GetBoolean(34);
    		obj.ClienteProcedenciaID  = dr.IsDBNull(35) ? (Int32?) null : dr.GetInt32(35);
    		obj.FechaActualizacionPuntos  = dr.IsDBNull(36) ? (DateTime?) null : dr.GetDateTime(36);
    		// Ordinal 37 is the last one read; a column appended to the SELECT lists has to be
    		// read after it, at ordinal 38.
    		obj.RecomendadoPor  = dr.IsDBNull(37) ? (Guid?) null : dr.GetGuid(37);
    	}

    	/// <summary>
    	/// Este método carga una instancia desde la base de datos
    	/// </summary>
    	public static void Get(ClienteRowKey objKey, ClienteRow obj)
    	{
			// Selects the same 38 columns, in the same order, as GetList, since Read depends on
			// that order. Only the row whose clienteID equals the key is requested.
			string sql = @"SELECT clienteID, nombre, apellidos, nif, fechaNacimiento, telefonoFijo, telefonoMovil, email, domicilio, poblacion, cp, provincia, saldo, deseaComunicacion, observaciones, accesoWeb, porcDescuentoProducto, porcDescuentoServicio, puntos, codigo, activo, eliminado, sexo, FacebookID, FacebookLinked, FacebookInvitation, TwitterID, TwitterLinked, TwitterInvitation, LimiteCredito, FechaCreacion, Puntuacion, ClienteGrupoID, enviarEmail, enviarSMS, clienteProcedenciaID, fechaActualizacionPuntos, recomendadoPor FROM Cliente WHERE clienteID = @clienteID";
			
			// The using block disposes the command after the inner reader has been closed,
			// including when Read or the missing-row branch throws.
			using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql))
			{

				// Binds the key as a Guid input parameter; objKey must not be null because its
				// ClienteID is read directly.
				DatabaseObj.Current.AddInParameter(cmd, "@clienteid", DbType.Guid, objKey.ClienteID);
				using (IDataReader dr = DatabaseObj.Current.ExecuteReader(cmd))
				{
					// Only the first row is read, because clienteID is the lookup key and a single
					// match is expected.
					if (dr.Read())
					{
						// Fills the caller's obj in place rather than returning a new instance, so
						// the caller keeps the reference it passed.
						Read(obj, dr);
						return;
					}
					else
					{
						// A key with no row throws ArgumentException without a message, and obj is
						// left unchanged. Callers that only want to test whether a customer exists
						// must catch it.
						throw new System.ArgumentException();
					}
				}
			}

		}

		/// <summary>
		/// Este método carga una colección de instancias
		/// </summary>
		public static void GetList(System.Collections.IList collection)
		{
			// There is no WHERE or ORDER BY, so every customer row is returned, including rows
			// flagged eliminado or not activo, in whatever order the engine yields.
			string sql = @"SELECT clienteID, nombre, apellidos, nif, fechaNacimiento, telefonoFijo, telefonoMovil, email, domicilio, poblacion, cp, provincia, saldo, deseaComunicacion, observaciones, accesoWeb, porcDescuentoProducto, porcDescuentoServicio, puntos, codigo, activo, eliminado, sexo, FacebookID, FacebookLinked, FacebookInvitation, TwitterID, TwitterLinked, TwitterInvitation, LimiteCredito, FechaCreacion, Puntuacion, ClienteGrupoID, enviarEmail, enviarSMS, clienteProcedenciaID, fechaActualizacionPuntos, recomendadoPor FROM Cliente";
			
			
			// Same disposal pattern as Get: the reader closes first, then the command.
			using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql))
			{

				using (IDataReader dr = DatabaseObj.Current.ExecuteReader(cmd))
				{
					// Rows are appended to collection and existing items are kept, so calling this
					// twice on the same list duplicates every customer. An empty table adds
					// nothing and raises no error.
					while (dr.Read())
					{
						// A new ClienteRow is created for each row because Read overwrites every
						// field. Reusing one object would make all list entries the same
						// reference, holding the last row.
						ClienteRow row = new ClienteRow();
						Read(row, dr);
						collection.Add(row);
					}
				}
			}

		}

		/// <summary>
		/// Este método inserta la instancia en la base de datos
		/// </summary>
		public static void Insert(ClienteRow obj)
		{
			// Inserts all 38 columns. COALESCE replaces a null parameter with '' for the contact
			// text columns and flags, so a ClienteRow whose Nombre is null is stored with an empty
			// name instead of NULL. enviarEmail and enviarSMS default to 1, so a new customer
			// whose EnviarEmail is null is saved with sending switched on. The remaining nullable
			// columns take NULL directly.
			string sql = @"INSERT INTO Cliente (clienteid, nombre, apellidos, nif, fechanacimiento, telefonofijo, telefonomovil, email, domicilio, poblacion, cp, provincia, saldo, deseacomunicacion, observaciones, accesoweb, porcdescuentoproducto, porcdescuentoservicio, puntos, codigo, activo, eliminado, sexo, facebookid, facebooklinked, facebookinvitation, twitterid, twitterlinked, twitterinvitation, limitecredito, fechacreacion, puntuacion, clientegrupoid, enviaremail, enviarsms, clienteProcedenciaID, fechaActualizacionPuntos, recomendadoPor) 
										VALUES (COALESCE(@clienteid, ''), COALESCE(@nombre, ''), COALESCE(@apellidos, ''), COALESCE(@nif, ''), @fechanacimiento, COALESCE(@telefonofijo, ''), COALESCE(@telefonomovil, ''), COALESCE(@email, ''), COALESCE(@domicilio, ''), COALESCE(@poblacion, ''), COALESCE(@cp, ''), COALESCE(@provincia, ''), @saldo, @deseacomunicacion, @observaciones, @accesoweb, @porcdescuentoproducto, @porcdescuentoservicio, @puntos, @codigo, COALESCE(@activo, ''), COALESCE(@eliminado, ''), COALESCE(@sexo, ''), @facebookid, @facebooklinked, @facebookinvitation, @twitterid, @twitterlinked, @twitterinvitation, @limitecredito, COALESCE(@fechacreacion, ''), @puntuacion, @clientegrupoid, COALESCE(@enviaremail, 1), COALESCE(@enviarsms, 1), @clienteProcedenciaID, @fechaactualizacionpuntos, @recomendadoPor)";
			using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql))
			{
				
				// The key is taken as given from obj.ClienteID, and nothing here generates one, so the
				// caller sets it before inserting.
				DatabaseObj.Current.AddParameter(cmd, "@clienteid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.ClienteID);
				// The sizes, such as 50 for nombre and 100 for apellidos, set the parameter length.
				// The string is passed without any DBNull conversion, and the empty-string default is
				// left to COALESCE in the SQL.
				DatabaseObj.Current.AddParameter(cmd, "@nombre", DbType.String, 50, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Nombre);
				DatabaseObj.Current.AddParameter(cmd, "@apellidos", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Apellidos);
				DatabaseObj.Current.AddParameter(cmd, "@nif", DbType.String, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Nif);
				// Empty nullable value types are sent as DBNull.Value. A null FechaNacimiento binds
				// NULL, and a date binds that DateTime, boxed to object so both branches of the
				// conditional share a type.
				DatabaseObj.Current.AddParameter(cmd, "@fechanacimiento", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.FechaNacimiento.HasValue ?  (object)obj.FechaNacimiento : System.DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@telefonofijo", DbType.String, 10, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.TelefonoFijo);
				DatabaseObj.Current.AddParameter(cmd, "@telefonomovil", DbType.String, 10, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.TelefonoMovil);
				DatabaseObj.Current.AddParameter(cmd, "@email", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Email);
				DatabaseObj.Current.AddParameter(cmd, "@domicilio", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Domicilio);
				DatabaseObj.Current.AddParameter(cmd, "@poblacion", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Poblacion);
				DatabaseObj.Current.AddParameter(cmd, "@cp", DbType.String, 10, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Cp);
				DatabaseObj.Current.AddParameter(cmd, "@provincia", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Provincia);
				// Currency with precision 19 and scale 4 carries up to four decimals of the balance,
				// for example 12.3456.
				DatabaseObj.Current.AddParameter(cmd, "@saldo", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current,  obj.Saldo.HasValue ?  (object)obj.Saldo : System.DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@deseacomunicacion", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.DeseaComunicacion.HasValue ?  (object)obj.DeseaComunicacion : System.DBNull.Value);
				// Optional reference-type texts use ?? DBNull.Value, so a null Observaciones is stored
				// as NULL rather than as the empty string the COALESCEd contact fields get. The length
				// given is very large for the free-text notes.
				DatabaseObj.Current.AddParameter(cmd, "@observaciones", DbType.String, 1073741823, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (object)(obj.Observaciones ?? (object)DBNull.Value));
				DatabaseObj.Current.AddParameter(cmd, "@accesoweb", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.AccesoWeb.HasValue ?  (object)obj.AccesoWeb : System.DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@porcdescuentoproducto", DbType.Double, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.PorcDescuentoProducto.HasValue ?  (object)obj.PorcDescuentoProducto : System.DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@porcdescuentoservicio", DbType.Double, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.PorcDescuentoServicio.HasValue ?  (object)obj.PorcDescuentoServicio : System.DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@puntos", DbType.Double, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.Puntos.HasValue ?  (object)obj.Puntos : System.DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@codigo", DbType.String, 30, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (object)(obj.Codigo ?? (object)DBNull.Value));
				// Activo, Eliminado and Sexo are plain bool properties, so a value is always bound and
				// the COALESCE around them never applies for calls from this method.
				DatabaseObj.Current.AddParameter(cmd, "@activo", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Activo);
				DatabaseObj.Current.AddParameter(cmd, "@eliminado", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Eliminado);
				DatabaseObj.Current.AddParameter(cmd, "@sexo", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Sexo);
				DatabaseObj.Current.AddParameter(cmd, "@facebookid", DbType.String, 50, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (object)(obj.FacebookID ?? (object)DBNull.Value));
				DatabaseObj.Current.AddParameter(cmd, "@facebooklinked", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.FacebookLinked.HasValue ?  (object)obj.FacebookLinked : System.DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@facebookinvitation", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.FacebookInvitation.HasValue ?  (object)obj.FacebookInvitation : System.DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@twitterid", DbType.String, 50, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (object)(obj.TwitterID ?? (object)DBNull.Value));
				DatabaseObj.Current.AddParameter(cmd, "@twitterlinked", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.TwitterLinked.HasValue ?  (object)obj.TwitterLinked : System.DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@twitterinvitation", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.TwitterInvitation.HasValue ?  (object)obj.TwitterInvitation : System.DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@limitecredito", DbType.Decimal, 0, ParameterDirection.Input, true, 18, 0, null, DataRowVersion.Current, obj.LimiteCredito.HasValue ?  (object)obj.LimiteCredito : System.DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@fechacreacion", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.FechaCreacion);
				DatabaseObj.Current.AddParameter(cmd, "@puntuacion", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.Puntuacion.HasValue ?  (object)obj.Puntuacion : System.DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@clientegrupoid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.ClienteGrupoID.HasValue ?  (object)obj.ClienteGrupoID : System.DBNull.Value);
				// enviarsms and enviaremail are added in the reverse order of the SQL column list.
				// Parameters are matched by name, so the order of these calls does not change which
				// column each value reaches.
				DatabaseObj.Current.AddParameter(cmd, "@enviarsms", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.EnviarSMS.HasValue ?  (object)obj.EnviarSMS : System.DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@enviaremail", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.EnviarEmail.HasValue ?  (object)obj.EnviarEmail : System.DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@clienteProcedenciaID", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.ClienteProcedenciaID.HasValue ?  (object)obj.ClienteProcedenciaID : System.DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@fechaactualizacionpuntos", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.FechaActualizacionPuntos.HasValue ?  (object)obj.FechaActualizacionPuntos : System.DBNull.Value);
				DatabaseObj.Current.AddParameter(cmd, "@recomendadoPor", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.RecomendadoPor);
				// Runs the insert without checking the affected-row count, unlike Update and Delete,
				// so a failure surfaces only as an exception from the database.
				DatabaseObj.Current.ExecuteNonQuery(cmd);
			}

		}

		/// <summary>
		/// Este método actualiza la instancia en la base de datos
		/// </summary>
		public static void Update(ClienteRow obj)
		{
			// Overwrites every column of the row with obj's values, so fields the caller never
			// loaded or changed are written too. Loading the row with Get first keeps them intact.
			// Unlike Insert, enviarEmail and enviarSMS have no COALESCE, so a null flag is stored
			// as NULL here. clienteid is used only to find the row and is never changed.
			string sql = @"UPDATE Cliente 
							SET nombre = COALESCE(@nombre,''), apellidos = COALESCE(@apellidos,''), nif = COALESCE(@nif,''), fechanacimiento = @fechanacimiento, telefonofijo = COALESCE(@telefonofijo,''), telefonomovil = COALESCE(@telefonomovil,''), email = COALESCE(@email,''), domicilio = COALESCE(@domicilio,''), poblacion = COALESCE(@poblacion,''), cp = COALESCE(@cp,''), provincia = COALESCE(@provincia,''), saldo = @saldo, deseacomunicacion = @deseacomunicacion, observaciones = @observaciones, accesoweb = @accesoweb, porcdescuentoproducto = @porcdescuentoproducto, porcdescuentoservicio = @porcdescuentoservicio, puntos = @puntos, codigo = @codigo, activo = COALESCE(@activo,'0'), eliminado = COALESCE(@eliminado,''), sexo = COALESCE(@sexo,''), facebookid = @facebookid, facebooklinked = @facebooklinked, facebookinvitation = @facebookinvitation, twitterid = @twitterid, twitterlinked = @twitterlinked, twitterinvitation = @twitterinvitation, limitecredito = @limitecredito, fechacreacion = COALESCE(@fechacreacion,'0'), puntuacion = @puntuacion, clientegrupoid = @clientegrupoid, enviaremail = @enviaremail, enviarsms = @enviarsms, clienteProcedenciaID = @clienteProcedenciaID, fechaActualizacionPuntos = @fechaactualizacionpuntos, recomendadoPor = @recomendadoPor
							WHERE clienteid = @clienteid";
			// The using block disposes the command whether the update succeeds or the row-count
			// check throws.
			using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql))
			{
				
			// The key parameter feeds only the WHERE clause; the other parameters carry the same
			// types and sizes as in Insert.
			DatabaseObj.Current.AddParameter(cmd, "@clienteid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.ClienteID);
			DatabaseObj.Current.AddParameter(cmd, "@nombre", DbType.String, 50, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Nombre);
			DatabaseObj.Current.AddParameter(cmd, "@apellidos", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Apellidos);
			DatabaseObj.Current.AddParameter(cmd, "@nif", DbType.String, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Nif);
			DatabaseObj.Current.AddParameter(cmd, "@fechanacimiento", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.FechaNacimiento.HasValue ?  (object)obj.FechaNacimiento : System.DBNull.Value);
			DatabaseObj.Current.AddParameter(cmd, "@telefonofijo", DbType.String, 10, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.TelefonoFijo);
			DatabaseObj.Current.AddParameter(cmd, "@telefonomovil", DbType.String, 10, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.TelefonoMovil);
			DatabaseObj.Current.AddParameter(cmd, "@email", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Email);
			DatabaseObj.Current.AddParameter(cmd, "@domicilio", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Domicilio);
			DatabaseObj.Current.AddParameter(cmd, "@poblacion", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Poblacion);
			DatabaseObj.Current.AddParameter(cmd, "@cp", DbType.String, 10, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Cp);
			DatabaseObj.Current.AddParameter(cmd, "@provincia", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Provincia);
			DatabaseObj.Current.AddParameter(cmd, "@saldo", DbType.Currency, 0, ParameterDirection.Input, true, 19, 4, null, DataRowVersion.Current,  obj.Saldo.HasValue ?  (object)obj.Saldo : System.DBNull.Value);
			DatabaseObj.Current.AddParameter(cmd, "@deseacomunicacion", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.DeseaComunicacion.HasValue ?  (object)obj.DeseaComunicacion : System.DBNull.Value);
			DatabaseObj.Current.AddParameter(cmd, "@observaciones", DbType.String, 1073741823, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (object)(obj.Observaciones ?? (object)DBNull.Value));
			DatabaseObj.Current.AddParameter(cmd, "@accesoweb", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.AccesoWeb.HasValue ?  (object)obj.AccesoWeb : System.DBNull.Value);
			DatabaseObj.Current.AddParameter(cmd, "@porcdescuentoproducto", DbType.Double, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.PorcDescuentoProducto.HasValue ?  (object)obj.PorcDescuentoProducto : System.DBNull.Value);
			DatabaseObj.Current.AddParameter(cmd, "@porcdescuentoservicio", DbType.Double, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.PorcDescuentoServicio.HasValue ?  (object)obj.PorcDescuentoServicio : System.DBNull.Value);
			DatabaseObj.Current.AddParameter(cmd, "@puntos", DbType.Double, 0, ParameterDirection.Input, true, 38, 0, null, DataRowVersion.Current, obj.Puntos.HasValue ?  (object)obj.Puntos : System.DBNull.Value);
			DatabaseObj.Current.AddParameter(cmd, "@codigo", DbType.String, 30, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (object)(obj.Codigo ?? (object)DBNull.Value));
			DatabaseObj.Current.AddParameter(cmd, "@activo", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Activo);
			DatabaseObj.Current.AddParameter(cmd, "@eliminado", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Eliminado);
			DatabaseObj.Current.AddParameter(cmd, "@sexo", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Sexo);
			DatabaseObj.Current.AddParameter(cmd, "@facebookid", DbType.String, 50, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (object)(obj.FacebookID ?? (object)DBNull.Value));
			DatabaseObj.Current.AddParameter(cmd, "@facebooklinked", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.FacebookLinked.HasValue ?  (object)obj.FacebookLinked : System.DBNull.Value);
			DatabaseObj.Current.AddParameter(cmd, "@facebookinvitation", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.FacebookInvitation.HasValue ?  (object)obj.FacebookInvitation : System.DBNull.Value);
			DatabaseObj.Current.AddParameter(cmd, "@twitterid", DbType.String, 50, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, (object)(obj.TwitterID ?? (object)DBNull.Value));
			DatabaseObj.Current.AddParameter(cmd, "@twitterlinked", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.TwitterLinked.HasValue ?  (object)obj.TwitterLinked : System.DBNull.Value);
			DatabaseObj.Current.AddParameter(cmd, "@twitterinvitation", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.TwitterInvitation.HasValue ?  (object)obj.TwitterInvitation : System.DBNull.Value);
			DatabaseObj.Current.AddParameter(cmd, "@limitecredito", DbType.Decimal, 0, ParameterDirection.Input, true, 18, 0, null, DataRowVersion.Current, obj.LimiteCredito.HasValue ?  (object)obj.LimiteCredito : System.DBNull.Value);
			DatabaseObj.Current.AddParameter(cmd, "@fechacreacion", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.FechaCreacion);
			DatabaseObj.Current.AddParameter(cmd, "@puntuacion", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.Puntuacion.HasValue ?  (object)obj.Puntuacion : System.DBNull.Value);
			DatabaseObj.Current.AddParameter(cmd, "@clientegrupoid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.ClienteGrupoID.HasValue ?  (object)obj.ClienteGrupoID : System.DBNull.Value);
			DatabaseObj.Current.AddParameter(cmd, "@enviarsms", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.EnviarSMS.HasValue ?  (object)obj.EnviarSMS : System.DBNull.Value);
			DatabaseObj.Current.AddParameter(cmd, "@enviaremail", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.EnviarEmail.HasValue ?  (object)obj.EnviarEmail : System.DBNull.Value);
			DatabaseObj.Current.AddParameter(cmd, "@clienteProcedenciaID", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.ClienteProcedenciaID.HasValue ?  (object)obj.ClienteProcedenciaID : System.DBNull.Value);
			DatabaseObj.Current.AddParameter(cmd, "@fechaactualizacionpuntos", DbType.DateTime, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.FechaActualizacionPuntos.HasValue ?  (object)obj.FechaActualizacionPuntos : System.DBNull.Value);
			DatabaseObj.Current.AddParameter(cmd, "@recomendadoPor", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.RecomendadoPor);
			// Exactly one row must change. If no customer has obj.ClienteID, for instance because
			// Delete already removed it, ExecuteNonQuery returns 0 and DBConcurrencyException is
			// thrown. A count above 1 throws the same way.
			if (DatabaseObj.Current.ExecuteNonQuery(cmd) != 1)
			{
				throw new System.Data.DBConcurrencyException();
			}
			}

		}

		/// <summary>
		/// Este método borra la instancia de la base de datos
		/// </summary>
		public static void Delete(ClienteRowKey objKey)
		{
			// Removes the row outright; the eliminado flag that Read and Update carry plays no
			// part in this statement.
			string sql = @"DELETE FROM Cliente WHERE clienteid = @clienteid";
			using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql))
			{
				
			// objKey supplies the Guid. A key with no matching row gives 0 affected rows.
			DatabaseObj.Current.AddInParameter(cmd, "@clienteid", DbType.Guid, objKey.ClienteID);
			// Deleting the same customer twice throws on the second call, because the first leaves
			// no row to remove and the count is 0 instead of 1.
			if (DatabaseObj.Current.ExecuteNonQuery(cmd) != 1)
			{
				throw new System.Data.DBConcurrencyException();
			}
			}

		}


    }
	#endregion

}
