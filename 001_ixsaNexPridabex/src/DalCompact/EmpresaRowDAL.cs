/*
 * Maps rows of the Empresa table to EmpresaRow objects and back, using parameterised SQL on the
 * shared DatabaseObj.Current database. Unlike the numeric tables, the key here is a Guid that the
 * caller puts on the object before Insert, so no key is read back afterwards. Read turns a record
 * into an object for both Get and GetList, and its ordinals follow the column order of their
 * SELECT statements. Every text column except telefono is coalesced to an empty string on write,
 * while telefono keeps NULL. Update and Delete require exactly one affected row.
 */
namespace ixsaNex.Pridabex.DalCompact
{
    using System;
    using System.Collections;
    using System.Data;
    using System.Data.Common;
    using ixsaNex.Pridabex.Data.Entities;
    using ixsaNex.Pridabex.Biz.Data;

    class EmpresaRowDAL
    {
        /// <summary>
        /// Reads columns by ordinal, from 0 for empresaID through 8 for codigo, so the SELECT lists
        /// in Get and GetList must keep that order. Only telefono is checked for NULL; the other
        /// text columns are read with GetString directly, which Insert and Update support by
        /// writing an empty string in place of null.
        /// </summary>
        public static void Read(EmpresaRow obj, IDataRecord dr)
        {

            {
                obj.EmpresaID = dr.GetGuid(0 );
            }
            {
                obj.Nombre = dr.GetString(1 );
            }
            {
                obj.Direccion = dr.GetString(2 );
            }
            {
                obj.Poblacion = dr.GetString(3 );
            }
            {
                obj.Ciudad = dr.GetString(4 );
            }
            {
                obj.Cp = dr.GetString(5 );
            }
            {
                obj.Cif = dr.GetString(6 );
            }
            {
                // A NULL telefono maps to null, the one optional field here, and Insert and Update
                // send a null back as DBNull.
                if (!dr.IsDBNull(7))
                {
                    obj.Telefono = dr.GetString(7 );
                }
                else
                {
                    obj.Telefono = null;
                }
            }
            {
                obj.Codigo = dr.GetString(8 );
            }
        }

        /// <summary>
        /// Looks the company up by its Guid key and fills the caller's obj; an unknown key raises
        /// ArgumentException.
        /// </summary>
        public static void Get(EmpresaRowKey objKey, EmpresaRow obj)
        {            
            const string commandText = @"SELECT empresaID, nombre, direccion, poblacion, ciudad, cp, cif, telefono, codigo FROM Empresa WHERE empresaID = @empresaID";
            
            using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(commandText))
            {
                DatabaseObj.Current.AddInParameter( cmd, "@empresaid", DbType.Guid, objKey.EmpresaID );

                using (IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
                {
                    if (reader.Read())
                    {
                        Read(obj, reader);
                    }
                    else
                    {
                        throw new ArgumentException();
                    }
                }
            }
        }

        /// <summary>
        /// Adds each row to the caller's collection, keeping whatever was there before, in the
        /// order the database returns them.
        /// </summary>
        public static void GetList(IList collection)
        {            
            const string commandText = @"SELECT empresaID, nombre, direccion, poblacion, ciudad, cp, cif, telefono, codigo FROM Empresa";
            
            using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(commandText))
            {
                using (IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
                {
                    while (reader.Read())
                    {
                        EmpresaRow obj = new EmpresaRow();
                        Read(obj, reader);
                        collection.Add(obj);
                    }
                }
            }
        }

        /// <summary>
        /// Writes all nine columns including the caller's EmpresaID, so obj must carry its Guid
        /// before this call; nothing is returned or read back.
        /// </summary>
        public static void Insert(EmpresaRow obj)
        {
            DbCommand cmd = null;
            const string commandText = @"INSERT INTO Empresa (empresaid, nombre, direccion, poblacion, ciudad, cp, cif, telefono, codigo) VALUES (COALESCE(@empresaid, ''), COALESCE(@nombre, ''), COALESCE(@direccion, ''), COALESCE(@poblacion, ''), COALESCE(@ciudad, ''), COALESCE(@cp, ''), COALESCE(@cif, ''), @telefono, COALESCE(@codigo, ''))";
            
            using (cmd = DatabaseObj.Current.GetSqlStringCommand(commandText))
            {
                DatabaseObj.Current.AddParameter( cmd, "@empresaid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.EmpresaID );
                // The string parameter sizes are 100 for names and places, 10 for cp and telefono, 20
                // for cif and 50 for codigo; Update uses the same sizes.
                DatabaseObj.Current.AddParameter( cmd, "@nombre", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Nombre );
                DatabaseObj.Current.AddParameter( cmd, "@direccion", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Direccion );
                DatabaseObj.Current.AddParameter( cmd, "@poblacion", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Poblacion );
                DatabaseObj.Current.AddParameter( cmd, "@ciudad", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Ciudad );
                DatabaseObj.Current.AddParameter( cmd, "@cp", DbType.String, 10, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Cp );
                DatabaseObj.Current.AddParameter( cmd, "@cif", DbType.String, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Cif );
            
                // Telefono is the one column sent as NULL when the object holds null, matching the
                // null check in Read.
                if ( obj.Telefono == null ) 
                {
                    DatabaseObj.Current.AddParameter( cmd, "@telefono", DbType.String, 10, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, DBNull.Value );
                }
                else
                {
                    DatabaseObj.Current.AddParameter( cmd, "@telefono", DbType.String, 10, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Telefono );
                }
            
                DatabaseObj.Current.AddParameter( cmd, "@codigo", DbType.String, 50, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Codigo );
                
                // Runs the insert on the shared database; the caller already knows the key, so, unlike
                // the numeric tables, no MAX query follows.
                DatabaseObj.Current.ExecuteNonQuery(cmd);
            }
        }
            
        public static void Update(EmpresaRow obj)
        {
            // The key appears only in the WHERE clause, so Update can change every column except
            // empresaid itself, and a company's Guid stays fixed for the life of its row.
            const string commandText = @"UPDATE Empresa SET nombre = COALESCE(@nombre,''), direccion = COALESCE(@direccion,''), poblacion = COALESCE(@poblacion,''), ciudad = COALESCE(@ciudad,''), cp = COALESCE(@cp,''), cif = COALESCE(@cif,''), telefono = @telefono, codigo = COALESCE(@codigo,'') WHERE empresaid = @empresaid";
            
            using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(commandText))
            {
				DatabaseObj.Current.AddParameter( cmd, "@empresaid", DbType.Guid, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.EmpresaID );
				DatabaseObj.Current.AddParameter( cmd, "@nombre", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Nombre );
				DatabaseObj.Current.AddParameter( cmd, "@direccion", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Direccion );
				DatabaseObj.Current.AddParameter( cmd, "@poblacion", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Poblacion );
				DatabaseObj.Current.AddParameter( cmd, "@ciudad", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Ciudad );
				DatabaseObj.Current.AddParameter( cmd, "@cp", DbType.String, 10, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Cp );
				DatabaseObj.Current.AddParameter( cmd, "@cif", DbType.String, 20, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Cif );
				
				if ( obj.Telefono == null ) 
				{
				    DatabaseObj.Current.AddParameter( cmd, "@telefono", DbType.String, 10, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, DBNull.Value );
				}
				else
				{
				    DatabaseObj.Current.AddParameter( cmd, "@telefono", DbType.String, 10, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Telefono );
                
                }
                
				DatabaseObj.Current.AddParameter( cmd, "@codigo", DbType.String, 50, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Codigo );
                
                // Anything other than one affected row, such as zero when another user removed the
                // company, is raised as DBConcurrencyException.
                int recordsAffected = DatabaseObj.Current.ExecuteNonQuery(cmd);
                if (recordsAffected != 1)
                {                    
                    throw new DBConcurrencyException();
                }
            }
        }
	    
        /// <summary>
        /// Deletes by Guid and throws DBConcurrencyException when the key matched no row.
        /// </summary>
        public static void Delete(EmpresaRowKey objKey)
        {
            const string commandText = @"DELETE FROM Empresa WHERE empresaid = @empresaid";
            
            using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(commandText))
            {
                DatabaseObj.Current.AddInParameter( cmd, "@empresaid", DbType.Guid, objKey.EmpresaID );
                
                int recordsAffected = DatabaseObj.Current.ExecuteNonQuery(cmd);
                if (recordsAffected != 1)
                {                    
                    throw new DBConcurrencyException();
                }
            }
        }

    }
}
