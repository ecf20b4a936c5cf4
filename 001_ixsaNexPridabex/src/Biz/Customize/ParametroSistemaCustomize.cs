/*
 * Before a write to the system-parameter table keyed by parametroSistemaID, checks whether that
 * row exists and, if not, inserts it with a name and an empty value so the write that follows has
 * a row to change. After any successful write, the key is cast to Parameters and passed to
 * ParameterManager.ClearParametro. TranslateName supplies the name stored in a newly created row.
 */
using System;
using System.Data.Common;
using System.Data.SqlServerCe;
using ixsaNex.Pridabex.Biz.Comun;
using ixsaNex.Pridabex.Biz.Data;


namespace ixsaNex.Pridabex.Biz.Customize
{
    internal class ParametroSistemaCustomize : TableCustomize
    {
        public ParametroSistemaCustomize()
            : base("parametrosistema")
        {
        }
        
        public override void PreProcessParameterValue(string fieldName, ref DbParameter param, string keyName, object key)
        {
            // Without a key name there is nothing to look up, so the method returns without
            // touching the database.
            if (string.IsNullOrEmpty(keyName)) return;
            // The key-name match ignores case. A null key is skipped because it is unboxed to int
            // below, so a non-null key must be a boxed int.
            if (keyName.ToLowerInvariant() == "parametroSistemaID".ToLowerInvariant() && key != null)
            {
                DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand("SELECT Count(*) from Parametrosistema WHERE parametroSistemaID = @key");
                cmd.Parameters.Add(TableUpdateHelper.CreateParameter("@key", (int)key));
                // If the scalar is not an int, "as int?" gives null, which is handled like a count
                // of zero, so the row is created.
                int? result = DatabaseObj.Current.ExecuteScalar(cmd) as int?;
                if (!result.HasValue || result.Value == 0)
                {
                    // The insert runs on its own connection, which is opened here and closed when
                    // the using block ends.
                    using (DbConnection conn = DatabaseObj.Current.CreateConnection())
                    {
                        conn.Open();
                        using (SqlCeCommand command = new SqlCeCommand {Connection = (SqlCeConnection)conn, CommandType = System.Data.CommandType.Text})
                        {

                        // Counts the table's identity columns in SQL Server Compact's schema view.
                        // When there is exactly one, IDENTITY_INSERT is switched on so the
                        // explicit ID can be written.
                        command.CommandText = "SELECT Count(*) FROM INFORMATION_SCHEMA.COLUMNS WHERE AUTOINC_INCREMENT IS NOT NULL AND TABLE_NAME='ParametroSistema'";
                        if ((int) command.ExecuteScalar() == 1)
                        {
                            command.CommandText = "SET IDENTITY_INSERT [ParametroSistema] ON";
                            command.ExecuteNonQuery();
                        }

                        int k = (int) key;
                        command.CommandText =
                            "INSERT INTO [ParametroSistema] ([parametroSistemaID],[nombre],[valor]) VALUES (@id, @nombre, '')";
                        command.Parameters.AddWithValue("@id", k);
                        command.Parameters.AddWithValue("@nombre", TranslateName(k));
                        command.ExecuteNonQuery();
                        }
                    }
                }
            }
        }

        public override void PostSuccessful(string fieldName, object value, string keyName, object key)
        {
            // Runs after every successful write to this table, whatever the field. A null key
            // fails the cast.
            ParameterManager.ClearParametro((Parameters)key);
        }

        /// <summary>
        /// The four listed Parameters members get fixed names. Any other key is stored as its
        /// number in text.
        /// </summary>
        private string TranslateName(int key)
        {
            switch (key)
            {
                case (int) Parameters.DeviceId:
                    return "DeviceId";
                case (int) Parameters.SerieFactura:
                    return "SerieFactura";
                case (int) Parameters.SeriePresupuesto:
                    return "SeriePresupuesto";
                case (int) Parameters.ReceiptSyncAt:
                    return "ReceiptSyncAt";
                default:
                    return key.ToString();
            }
        }
    }
}
