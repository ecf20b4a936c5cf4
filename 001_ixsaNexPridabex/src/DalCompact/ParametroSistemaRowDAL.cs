/*
 * Stores system settings as name/value pairs in the ParametroSistema table and maps them to
 * ParametroSistemaRow objects through the shared DatabaseObj.Current database. Get and GetList
 * both hand their readers to Read. Insert lets the database number the row and copies the key back
 * onto the object with a MAX query, and Update and Delete demand that exactly one row changes.
 */
namespace ixsaNex.Pridabex.DalCompact
{
    using System;
    using System.Collections;
    using System.Data;
    using System.Data.Common;
    using ixsaNex.Pridabex.Data.Entities;
    using ixsaNex.Pridabex.Biz.Data;

    class ParametroSistemaRowDAL
    {
        /// <summary>
        /// Fills obj by ordinal from a record laid out as ID, nombre, valor, the order used by Get
        /// and GetList.
        /// </summary>
        public static void Read(ParametroSistemaRow obj, IDataRecord dr)
        {

            {
                obj.ParametroSistemaID = dr.GetInt32(0 );
            }
            {
                obj.Nombre = dr.GetString(1 );
            }
            {
                // Valor can come back null only for rows written elsewhere, because Insert and
                // Update here replace a null Valor with an empty string.
                if (!dr.IsDBNull(2))
                {
                    obj.Valor = dr.GetString(2 );
                }
                else
                {
                    obj.Valor = null;
                }
            }
        }

        /// <summary>
        /// Fills the caller's obj for the given key and throws ArgumentException when no row
        /// matches.
        /// </summary>
        public static void Get(ParametroSistemaRowKey objKey, ParametroSistemaRow obj)
        {            
            const string commandText = @"SELECT parametroSistemaID, nombre, valor FROM ParametroSistema WHERE parametroSistemaID = @parametroSistemaID";
            
            using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(commandText))
            {
                DatabaseObj.Current.AddInParameter( cmd, "@parametrosistemaid", DbType.Int32, objKey.ParametroSistemaID );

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
        /// Appends all settings to the caller's collection without clearing or sorting it.
        /// </summary>
        public static void GetList(IList collection)
        {            
            const string commandText = @"SELECT parametroSistemaID, nombre, valor FROM ParametroSistema";
            
            using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(commandText))
            {
                using (IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
                {
                    while (reader.Read())
                    {
                        ParametroSistemaRow obj = new ParametroSistemaRow();
                        Read(obj, reader);
                        collection.Add(obj);
                    }
                }
            }
        }

        public static void Insert(ParametroSistemaRow obj)
        {
            DbCommand cmd = null;
            int lastInserted;            
            // Both columns are coalesced, so a null Nombre or Valor is stored as an empty string;
            // the parameter sizes are 50 and 150.
            const string commandText = @"INSERT INTO ParametroSistema (nombre, valor) VALUES (COALESCE(@nombre, ''), COALESCE(@valor, ''))";
            
            using (cmd = DatabaseObj.Current.GetSqlStringCommand(commandText))
            {
                DatabaseObj.Current.AddParameter( cmd, "@nombre", DbType.String, 50, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Nombre );
                DatabaseObj.Current.AddParameter( cmd, "@valor", DbType.String, 150, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Valor );
                
                // Ejecutamos y obtenemos nuevo ID
                DatabaseObj.Current.ExecuteNonQuery(cmd);
            }
            // Takes the largest ID after the insert as the new key; with rows 4 and 5 plus the new
            // row 6, obj ends up with 6. The cast to int needs MAX to return a number, so the
            // table must hold at least one row at this point.
            string stringMaxCommand = "SELECT MAX(ParametroSistemaID) FROM ParametroSistema";
            lastInserted = (int)(DatabaseObj.Current.ExecuteScalar(CommandType.Text, stringMaxCommand) as System.Nullable<Int32>);
            
            obj.ParametroSistemaID = lastInserted;
        }
            
        /// <summary>
        /// The key is only matched and never changed; the new nombre and valor replace the stored
        /// ones.
        /// </summary>
        public static void Update(ParametroSistemaRow obj)
        {
            const string commandText = @"UPDATE ParametroSistema SET nombre = COALESCE(@nombre,''), valor = COALESCE(@valor,'') WHERE parametrosistemaid = @parametrosistemaid";
            
            using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(commandText))
            {
				DatabaseObj.Current.AddParameter( cmd, "@parametrosistemaid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.ParametroSistemaID );
				DatabaseObj.Current.AddParameter( cmd, "@nombre", DbType.String, 50, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Nombre );
				DatabaseObj.Current.AddParameter( cmd, "@valor", DbType.String, 150, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Valor );
                
                // Any count other than one, for instance zero when the setting was deleted
                // meanwhile, is raised as DBConcurrencyException.
                int recordsAffected = DatabaseObj.Current.ExecuteNonQuery(cmd);
                if (recordsAffected != 1)
                {                    
                    throw new DBConcurrencyException();
                }
            }
        }
	    
        /// <summary>
        /// Deletes one setting by key and throws DBConcurrencyException when no row had that key.
        /// </summary>
        public static void Delete(ParametroSistemaRowKey objKey)
        {
            const string commandText = @"DELETE FROM ParametroSistema WHERE parametrosistemaid = @parametrosistemaid";
            
            using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(commandText))
            {
                DatabaseObj.Current.AddInParameter( cmd, "@parametrosistemaid", DbType.Int32, objKey.ParametroSistemaID );
                
                int recordsAffected = DatabaseObj.Current.ExecuteNonQuery(cmd);
                if (recordsAffected != 1)
                {                    
                    throw new DBConcurrencyException();
                }
            }
        }

    }
}
