/*
 * Manages marketing campaigns in the compact database: a filtered campaign search, a campaign's
 * customer list with current contact data, adding customers to that list without duplicates, and
 * removing them. GetCampaignRunning finds the campaigns started but not finished for one machine.
 * GetPendingCampaignCliente lists a campaign's customer rows whose fechaEjecucion is still null,
 * and a row counts as sent once that date is set. Each method builds and runs its own command
 * through DatabaseObj.Current and shares no state with the others.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using System.Data;
using ixsaNex.Pridabex.Data.Entities;
using ixsaNex.Pridabex.Biz.Data;

namespace ixsaNex.Pridabex.DalCompact
{
    /// <summary>
    /// Stateless holder of static methods; nothing is cached, so every call reaches the database.
    /// </summary>
    public sealed class SPsCampaign
    {
        public static List<CampaignSearchResult> SearchCampaign(string nombre, string medio, string estado)
        {
            List<CampaignSearchResult> returnList = new List<CampaignSearchResult>();
            if (medio != null && medio.Equals("(Todos)")) medio = null;
            if (estado != null && estado.Equals("(Todos)")) estado = null;
            // The name is a prefix match, so "Ver" matches "Verano", and a null name turns the
            // test into C.nombre LIKE C.nombre + '%', which is true for every non-null name.
            // Medium and state are used as patterns with no wildcard added, so they match whole
            // names unless the value holds its own wildcards. Campaigns without a medium pass when
            // no medium is given, since both sides become ''. A campaign whose state name is NULL
            // never passes, because NULL LIKE gives no match. Results are ordered newest first.
            string sql = @"SELECT 
	                C.campaignID,
	                C.nombre,
	                C.medioID,
	                M.nombre Medio,
	                C.campaignEstadoID,
	                CE.nombre campaignEstado,
	                C.fechacreacion
                FROM
	                Campaign C	LEFT OUTER JOIN
	                Medio M ON M.medioID = C.medioID LEFT OUTER JOIN
	                CampaignEstado CE ON CE.campaignEstadoID = C.campaignEstadoID
                WHERE
                    C.nombre LIKE (COALESCE(@nombre, C.nombre) + '%') AND
                    COALESCE(M.nombre,'') LIKE COALESCE(@medio, M.nombre, '') AND
                    CE.nombre LIKE COALESCE(@estado, CE.nombre)
                ORDER BY C.fechacreacion DESC";
            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql);
            DatabaseObj.Current.AddInParameter(cmd, "@nombre", DbType.String, string.IsNullOrEmpty(nombre) ? DBNull.Value : (object)nombre);
            DatabaseObj.Current.AddInParameter(cmd, "@medio", DbType.String, string.IsNullOrEmpty(medio) ? DBNull.Value : (object)medio);
            DatabaseObj.Current.AddInParameter(cmd, "@estado", DbType.String, string.IsNullOrEmpty(estado) ? DBNull.Value : (object)estado);
            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    CampaignSearchResult item = new CampaignSearchResult();
                    item.CampaignID = reader.GetInt32(0);
                    item.Nombre = reader.GetString(1);
                    // MedioID is left at its default when the campaign has no medium, while the
                    // medium name becomes an empty string.
                    if (!reader.IsDBNull(2)) item.MedioID = reader.GetInt16(2);
                    item.Medio = reader.IsDBNull(3) ? string.Empty : reader.GetString(3);
                    // The state columns are read without a null check, because the WHERE clause
                    // already drops rows with no state name.
                    item.EstadoID = reader.GetInt16(4);
                    item.Estado = reader.GetString(5);
                    item.FechaCreacion = reader.GetDateTime(6);
                    returnList.Add(item);
                }
            }
            return returnList;
        }

        public static List<CampaignClienteRow> GetCustomers(int campaignID)
        {
            List<CampaignClienteRow> returnList = new List<CampaignClienteRow>();
            // The comma join keeps only campaign rows whose customer still exists in Cliente.
            // Names come from the copy saved in CampaignCliente, while mobile, email and social
            // IDs come from the current Cliente row. Rows are sorted by the saved name, then
            // surname.
            string sql = @"SELECT 
                    CC.campaignClienteId, 
                    CC.campaignID, 
                    CC.clienteID, 
                    CC.clienteNombre, 
                    CC.clienteApellidos, 
	                C.telefonoMovil,
	                C.email,
                    C.FacebookID,
                    C.TwitterID,
                    CC.fechaEjecucion, 
                    CC.huboError, 
                    CC.textoError
                FROM
	                CampaignCliente CC, Cliente C
                WHERE
                    CC.campaignID = @campaignId AND CC.ClienteID = C.ClienteID
                ORDER BY CC.clienteNombre, CC.clienteApellidos";
            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql);
            DatabaseObj.Current.AddInParameter(cmd, "@campaignId", DbType.Int32, campaignID);
            using (IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    CampaignClienteRow item = new CampaignClienteRow();
                    item.CampaignClienteId = reader.GetInt32(0);
                    item.CampaignID = reader.GetInt32(1);
                    item.ClienteID = reader.GetGuid(2);
                    item.ClienteNombre = reader.IsDBNull(3) ? string.Empty : reader.GetString(3);
                    item.ClienteApellidos = reader.IsDBNull(4) ? string.Empty : reader.GetString(4);
                    item.ClienteMovil = reader.IsDBNull(5) ? string.Empty : reader.GetString(5);
                    item.ClienteEmail = reader.IsDBNull(6) ? string.Empty : reader.GetString(6);
                    item.ClienteFacebookID = reader.IsDBNull(7) ? string.Empty : reader.GetString(7);
                    item.ClienteTwitterID = reader.IsDBNull(8) ? string.Empty : reader.GetString(8);
                    // A null fechaEjecucion means the customer has not been sent to yet; every
                    // other nullable text column becomes an empty string.
                    item.FechaEjecucion = reader.IsDBNull(9) ? (DateTime?)null : reader.GetDateTime(9);
                    item.HuboError = reader.GetBoolean(10);
                    item.TextoError = reader.IsDBNull(11) ? string.Empty : reader.GetString(11);
                    returnList.Add(item);
                }
            }
            return returnList;
        }

        public static void InsertCampaignCliente(int campaignID, List<ClienteRowKey> listaClientes)
        {
            // The NOT IN test skips a customer already on the campaign, and a clienteID absent
            // from Cliente selects nothing, so neither case inserts a row. Name, surname, email,
            // mobile and social IDs are copied as they stand now, and later edits to Cliente do
            // not reach this row. fechaEjecucion starts null and huboError starts at 0, which
            // marks the row as pending.
            string sql = @"
                    INSERT INTO CampaignCliente 
                        (campaignID, clienteID, clienteNombre, clienteApellidos,clienteEmail, clienteMovil, fechaEjecucion, huboError, textoError, clienteFacebookID, clienteTwitterID) 
                    SELECT @campaignID, C.clienteID, C.nombre, C.apellidos, C.email, C.telefonoMovil, null, 0, '', FacebookID, TwitterID
                    FROM Cliente C
                    WHERE C.clienteID = @clienteID
                        AND C.clienteID NOT IN (SELECT clienteID FROM CampaignCliente WHERE campaignID = @campaignID)";
            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql);
            // Parameters are filled by position below, so the campaign must stay first and the
            // customer second.
            DatabaseObj.Current.AddInParameter(cmd, "@campaignId", DbType.Int32);
            DatabaseObj.Current.AddInParameter(cmd, "@clienteID", DbType.Guid);
            // One command is reused for every customer, with one insert per item. Repeats in the
            // list are absorbed by the NOT IN test, an empty list runs nothing, and a null list
            // throws at the foreach.
            foreach (ClienteRowKey item in listaClientes)
            {
                cmd.Parameters[0].Value = campaignID;
                cmd.Parameters[1].Value = item.ClienteID;
                DatabaseObj.Current.ExecuteNonQuery(cmd);
            }
        }

        /// <summary>
        /// Single-customer form of the insert above, with the same SQL and duplicate rule; calling
        /// it twice for the same customer adds one row.
        /// </summary>
        public static void InsertCampaignCliente(int campaignID, ClienteRowKey clienteKey)
        {
            string sql = @"
                    INSERT INTO CampaignCliente 
                        (campaignID, clienteID, clienteNombre, clienteApellidos,clienteEmail, clienteMovil, fechaEjecucion, huboError, textoError, clienteFacebookID, clienteTwitterID) 
                    SELECT @campaignID, C.clienteID, C.nombre, C.apellidos, C.email, C.telefonoMovil, null, 0, '', FacebookID, TwitterID
                    FROM Cliente C
                    WHERE C.clienteID = @clienteID
                        AND C.clienteID NOT IN (SELECT clienteID FROM CampaignCliente WHERE campaignID = @campaignID)";
            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(sql);
            DatabaseObj.Current.AddInParameter(cmd, "@campaignId", DbType.Int32);
            DatabaseObj.Current.AddInParameter(cmd, "@clienteID", DbType.Guid);
            cmd.Parameters[0].Value = campaignID;
            cmd.Parameters[1].Value = clienteKey.ClienteID;
            DatabaseObj.Current.ExecuteNonQuery(cmd);
        }

        public static void DeleteAllCustomers(int campaignID)
        {
            // Removes every customer row of the campaign, including rows already sent, along with
            // their execution date and error text.
            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand("DELETE FROM CampaignCliente WHERE campaignID = @campaignID");
            DatabaseObj.Current.AddInParameter(cmd, "@campaignId", DbType.Int32, campaignID);
            DatabaseObj.Current.ExecuteNonQuery(cmd);
        }

        public static void DeleteCampaignCliente(int campaignID, Guid clienteID)
        {
            // Deletes the one pairing; a customer not on the campaign deletes nothing and raises
            // no error.
            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand("DELETE FROM CampaignCliente WHERE CampaignID = @campaignID AND ClienteID = @clienteID");
            DatabaseObj.Current.AddInParameter(cmd, "@campaignID", DbType.Int32, campaignID);
            DatabaseObj.Current.AddInParameter(cmd, "@clienteID", DbType.Guid, clienteID);
            DatabaseObj.Current.ExecuteNonQuery(cmd);
        }

        public static List<CampaignRow> GetCampaignRunning(string machineID)
        {
            List<CampaignRow> returnList = new List<CampaignRow>();
            // A campaign counts as running when it has an execution date, no end date and the
            // given MachineID. Rows with a NULL MachineID never match, because = against NULL is
            // not true.
            using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(@"SELECT campaignID, nombre, descripcion, medioID,
                        plantillaID, plantillaXML, campaignEstadoID, 
                        fechacreacion, fechaejecucion, fechafinalizacion, MachineID
                    FROM Campaign 
                    WHERE fechaejecucion IS NOT NULL AND fechafinalizacion IS NULL AND MachineID = @machineID"))
            {
                DatabaseObj.Current.AddInParameter(cmd, "@machineID", DbType.String, machineID);
                using (IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
                {
                    while (reader.Read())
                    {
                        CampaignRow item = new CampaignRow();
                        // Each row's columns are passed to CampaignRowDAL.Read in this order; the
                        // using on the command disposes it once the list is built.
                        CampaignRowDAL.Read(item, reader);
                        returnList.Add(item);
                    }
                }
            }
            return returnList;
        }

        public static List<CampaignClienteRow> GetPendingCampaignCliente(int campaignid)
        {
            List<CampaignClienteRow> returnList = new List<CampaignClienteRow>();
            // Pending means no fechaEjecucion yet, whatever huboError holds. The contact data here
            // is the copy made at insert time, unlike GetCustomers, which reads it from Cliente.
            using (DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(@"SELECT campaignClienteId, campaignID, clienteID, clienteNombre, 
                        clienteApellidos, clienteEmail, clienteMovil, fechaEjecucion,
                        huboError, textoError, clienteFacebookID, clienteTwitterID
                    FROM CampaignCliente 
                    WHERE fechaejecucion IS NULL AND campaignID = @campaignID"))
            {
                DatabaseObj.Current.AddInParameter(cmd, "@campaignID", DbType.String, campaignid);
                using (IDataReader reader = DatabaseObj.Current.ExecuteReader(cmd))
                {
                    while (reader.Read())
                    {
                        CampaignClienteRow item = new CampaignClienteRow();
                        CampaignClienteRowDAL.Read(item, reader);
                        returnList.Add(item);
                    }
                }
            }
            return returnList;
        }
    }
}
