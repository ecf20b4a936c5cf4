/*
 * Updates one column of one row, found by a key column, through a parameterized UPDATE whose table
 * and column names are bracket-quoted. The static constructor fills a registry that maps table
 * names to handlers before any instance is used. When a handler matches the table, it may adjust
 * the value parameter before the command runs and is told when the update succeeds. It may also
 * cancel a constraint or concurrency exception, in which case Update returns false instead of
 * throwing.
 */
using System;
using System.Collections.Generic;

using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using System.Data.Common;
using ixsaNex.Pridabex.Data.Entities;
using System.ComponentModel;

namespace ixsaNex.Pridabex.Biz
{
    public class CommonService : ICommon
    {
        // Constructor estático
        static CommonService()
        {
            InitPreProcessTables();
        }


        public Boolean Update(string tableName, string fieldName, object value, string keyName, object key)
        {
            Customize.TableCustomize tableCustomized;
            // Identifiers cannot be SQL parameters, so the three names are put into the text after
            // QuoteIdentifier, and only the value and the key travel as parameters.
            string sqlCommand = String.Format("UPDATE {0} SET {1} = @valor WHERE {2} = @key",
                                                                QuoteIdentifier(tableName), QuoteIdentifier(fieldName), QuoteIdentifier(keyName));

            DbCommand dbCommand = Data.DatabaseObj.Current.GetSqlStringCommand(sqlCommand);

            dbCommand.Parameters.Add(Comun.TableUpdateHelper.CreateParameter("@key", key));
            // A null value is sent as DBNull.Value, so Update(t, f, null, k, 1) sets the column to
            // SQL NULL.
            dbCommand.Parameters.Add((value != null)? Biz.Comun.TableUpdateHelper.CreateParameter("@valor", value) :
                                                        Biz.Comun.TableUpdateHelper.CreateParameter("@valor", DBNull.Value));

            // The requested name is lowercased, but registration stores TableName as given, so a
            // handler is found only when its TableName is already lowercase. With no match,
            // tableCustomized stays null and every hook below is skipped.
            _preprocessTables.TryGetValue(tableName.ToLower(), out tableCustomized);

            if(tableCustomized != null)
            {
                // The parameter is passed by ref, so the handler can replace or change it before
                // execution.
                DbParameter paramVal = dbCommand.Parameters["@valor"];
                tableCustomized.PreProcessParameterValue(fieldName, ref paramVal, keyName, key);
                if (!Object.ReferenceEquals(paramVal, dbCommand.Parameters["@valor"]))
                {
                    dbCommand.Parameters["@valor"] = paramVal;
                }
            }
            try
            {
                bool res = Biz.Comun.TableUpdateHelper.Update(dbCommand);
                if(tableCustomized != null)
                {
                    // This receives the original value argument, not the parameter the handler may
                    // have adjusted.
                    tableCustomized.PostSuccessful(fieldName, value, keyName, key);
                }
                
                return res;

            }catch(System.Data.DataException e)
            {
                if(tableCustomized != null)
                {
                    // Cancel starts as false, and the handler sets it to true to turn the failure
                    // into a false result.
                    CancelEventArgs cancelationInfo = new CancelEventArgs(false);
                    tableCustomized.OnConstraintException(e, cancelationInfo);
                    if(cancelationInfo.Cancel)
                    {
                        return false;
                    }
                }

                // A bare throw rethrows with the original stack trace when there is no handler or
                // the handler did not cancel.
                throw;
            }catch(DBConcurrencyException dbce)
            {
                if(tableCustomized != null)
                {
                    CancelEventArgs cancelationInfo = new CancelEventArgs(false);
                    tableCustomized.OnDBConcurrencyException(dbce, cancelationInfo);
                    if(cancelationInfo.Cancel)
                    {
                        return false;
                    }
                }
                throw;
            }
            
        }

        /// <summary>
        /// Doubles any closing bracket and wraps the name, so "a]b" becomes "[a]]b]". A null or
        /// empty name throws before any command is built.
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentException("El identificador no puede estar vacío.");
            }

            return "[" + name.Replace("]", "]]") + "]";
        }


        #region Definiciones para los Precesados dentro de transacciones
        static Dictionary<string, Customize.TableCustomize> _preprocessTables;

        /// <summary>
        /// Runs once, from the static constructor; a duplicate TableName makes Dictionary.Add throw
        /// during type initialization.
        /// </summary>
        static void InitPreProcessTables()
        {
            _preprocessTables = new Dictionary<string, Customize.TableCustomize>();

            RegisterPreProcessTable(new Customize.EmpleadoCustomize());
            RegisterPreProcessTable(new Customize.TicketLineaCustomize());
            RegisterPreProcessTable(new Customize.ProductoCustomize());
            RegisterPreProcessTable(new Customize.ParametroSistemaCustomize());
            RegisterPreProcessTable(new Customize.ServicioCustomize());
            RegisterPreProcessTable(new Customize.BonoCustomize());
            RegisterPreProcessTable(new Customize.ClienteCustomize());
        }

        static void RegisterPreProcessTable(Customize.TableCustomize info)
        {
            _preprocessTables.Add(info.TableName, info);
        }
        #endregion

    }
}
