/*
 * Maps rows of the FichaTecnicoConcepto table to FichaTecnicoConceptoRow objects and back through
 * parameterised SQL run on the shared DatabaseObj.Current database. Read is the single place that
 * turns a record into an object, and Get and GetList both call it on readers whose column order
 * matches its ordinals. Insert lets the database assign the numeric key and then reads it back.
 * Update and Delete insist on exactly one affected row, and the nullable Automatico flag
 * travels as NULL in both directions.
 */
namespace ixsaNex.Pridabex.DalCompact
{
    using System;
    using System.Collections;
    using System.Data;
    using System.Data.Common;
    using System.Transactions;
    using ixsaNex.Pridabex.Data.Entities;
    using ixsaNex.Pridabex.Biz.Data;

    class FichaTecnicoConceptoRowDAL
    {
        /// <summary>
        /// Fills obj from the current record by ordinal, so callers must select ID, nombre and
        /// automatico in exactly that order. Nombre has no null check: Insert and Update coalesce
        /// it, so rows written through this class never hold NULL there.
        /// </summary>
        public static void Read(FichaTecnicoConceptoRow obj, IDataRecord dr)
        {

            {
                obj.FichaTecnicoConceptoID = dr.GetInt32(0 );
            }
            {
                obj.Nombre = dr.GetString(1 );
            }
            {
                // A NULL automatico becomes null rather than false, which keeps "not set" apart
                // from an explicit false.
                if (!dr.IsDBNull(2))
                {
                    obj.Automatico = dr.GetBoolean(2 );
                }
                else
                {
                    obj.Automatico = null;
                }
            }
        }

        /// <summary>
        /// Fills the caller's obj in place; when no row has the key it throws ArgumentException
        /// rather than leaving obj unchanged.
        /// </summary>
        public static void Get(FichaTecnicoConceptoRowKey objKey, FichaTecnicoConceptoRow obj)
        {            
            const string commandText = @"SELECT fichaTecnicoConceptoID, nombre, automatico FROM FichaTecnicoConcepto WHERE fichaTecnicoConceptoID = @fichaTecnicoConceptoID";
            
            using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(commandText))
            {
                DatabaseObj.Current.AddInParameter( cmd, "@fichatecnicoconceptoid", DbType.Int32, objKey.FichaTecnicoConceptoID );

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
        /// Appends every row to the caller's collection without clearing it first; with no ORDER BY
        /// the rows come in whatever order the database returns.
        /// </summary>
        public static void GetList(IList collection)
        {            
            const string commandText = @"SELECT fichaTecnicoConceptoID, nombre, automatico FROM FichaTecnicoConcepto";
            
            using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(commandText))
            {
                using (IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
                {
                    while (reader.Read())
                    {
                        FichaTecnicoConceptoRow obj = new FichaTecnicoConceptoRow();
                        Read(obj, reader);
                        collection.Add(obj);
                    }
                }
            }
        }

        public static void Insert(FichaTecnicoConceptoRow obj)
        {
            DbCommand cmd = null;
            object dbObj;
            int lastInserted;            
            const string commandText = @"INSERT INTO FichaTecnicoConcepto (nombre, automatico) VALUES (COALESCE(@nombre, ''), @automatico)";
            
            // Both commands share the scope's connection, so @@IDENTITY is this insert's key.
            using (TransactionScope scope = new TransactionScope())
            {
                using (cmd = DatabaseObj.Current.GetSqlStringCommand(commandText))
                {
                    DatabaseObj.Current.AddParameter( cmd, "@nombre", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Nombre );
            
                    // A null Automatico is sent as DBNull so the column stores NULL, which Read turns back
                    // into null.
                    if ( obj.Automatico == null ) 
                    {
                        dbObj = DBNull.Value;
                    }
                    else
                    {
                        dbObj = obj.Automatico;
                    }
                    DatabaseObj.Current.AddParameter( cmd, "@automatico", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, dbObj );
                
                    // Ejecutamos y obtenemos nuevo ID
                    DatabaseObj.Current.ExecuteNonQuery(cmd);
                }
                string stringMaxCommand = "SELECT @@IDENTITY";
                lastInserted = Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(CommandType.Text, stringMaxCommand));
                scope.Complete();
            }
            
            obj.FichaTecnicoConceptoID = lastInserted;
        }
            
        public static void Update(FichaTecnicoConceptoRow obj)
        {
            const string commandText = @"UPDATE FichaTecnicoConcepto SET nombre = COALESCE(@nombre,''), automatico = @automatico WHERE fichatecnicoconceptoid = @fichatecnicoconceptoid";
            
            using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(commandText))
            {
				DatabaseObj.Current.AddParameter( cmd, "@fichatecnicoconceptoid", DbType.Int32, 0, ParameterDirection.Input, true, 10, 0, null, DataRowVersion.Current, obj.FichaTecnicoConceptoID );
				DatabaseObj.Current.AddParameter( cmd, "@nombre", DbType.String, 100, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Nombre );
				
				if ( obj.Automatico == null ) 
				{
				    DatabaseObj.Current.AddParameter( cmd, "@automatico", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, DBNull.Value );
				}
				else
				{
				    DatabaseObj.Current.AddParameter( cmd, "@automatico", DbType.Boolean, 0, ParameterDirection.Input, true, 0, 0, null, DataRowVersion.Current, obj.Automatico );
                
                }
                
                // Zero affected rows, for example when the row was deleted meanwhile, is reported
                // as DBConcurrencyException rather than passing silently.
                int recordsAffected = DatabaseObj.Current.ExecuteNonQuery(cmd);
                if (recordsAffected != 1)
                {                    
                    throw new DBConcurrencyException();
                }
            }
        }
	    
        /// <summary>
        /// Removes the row by key and, as in Update, throws DBConcurrencyException unless exactly
        /// one row went away.
        /// </summary>
        public static void Delete(FichaTecnicoConceptoRowKey objKey)
        {
            const string commandText = @"DELETE FROM FichaTecnicoConcepto WHERE fichatecnicoconceptoid = @fichatecnicoconceptoid";
            
            using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(commandText))
            {
                DatabaseObj.Current.AddInParameter( cmd, "@fichatecnicoconceptoid", DbType.Int32, objKey.FichaTecnicoConceptoID );
                
                int recordsAffected = DatabaseObj.Current.ExecuteNonQuery(cmd);
                if (recordsAffected != 1)
                {                    
                    throw new DBConcurrencyException();
                }
            }
        }

    }
}
