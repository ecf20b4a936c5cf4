/*
 * Manages marketing campaigns, stored as Campaign rows with a customer list, and moves each one
 * through its states. Adding customers when a template exists turns an EnEdición campaign into
 * Lista. Removing all customers or resetting the medio puts it back to EnEdición, and
 * LaunchCampaign turns EnEdición or Lista into Pendiente. ExecuteSelector runs a caller-supplied
 * query to choose target customers. The clone methods build a new campaign and feed its customers
 * through AddRangeCustomers, so the same state rule applies.
 */
using ixsaNex.Pridabex.Biz.AppServices.Marketing;
using ixsaNex.Pridabex.Biz.Data;
using ixsaNex.Pridabex.Data.Entities;
using ixsaNex.Pridabex.DalCompact;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Pridabex.API.Common.Marketing.Services;

namespace ixsaNex.Pridabex.Biz
{
    /// <summary>
    /// Implementación del interface `ICampaign`
    /// Hereda de <see cref="CommonService"/>
    /// </summary>
    public class CampaignService : CommonService, ICampaign
    {
        /// <summary>
        /// Añadir una campaña nueva
        /// </summary>
        /// <param name="campaign">Datos de la campaña a crear</param>
        /// <param name="campaignKey">Output con la clave primaria de la campaña</param>
        public void AddCampaign(CampaignRow campaign, out CampaignRowKey campaignKey)
        {
            // The key is read back from the row after the insert, so it holds the ID the data
            // layer stored on that row.
            CampaignRowDAL.Insert(campaign);
            campaignKey = new CampaignRowKey { CampaignID = campaign.CampaignID };
        }

        /// <summary>
        /// Eliminar una campaña
        /// </summary>
        /// <param name="campaignKey">Clave primaria de la campaña</param>
        public void DeleteCampaign(CampaignRowKey campaignKey)
        {
            CampaignRowDAL.Delete(campaignKey);
        }

        /// <summary>
        /// Obtener los datos de una campaña
        /// </summary>
        /// <param name="campaignKey">Clave primaria de la campaña</param>
        /// <returns>Datos de la campaña</returns>
        public CampaignRow GetCampaign(CampaignRowKey campaignKey)
        {
            CampaignRow cam = new CampaignRow();
            CampaignRowDAL.Get(campaignKey, cam);
            return cam;
        }

        /// <summary>
        /// Buscar campañas de márketing
        /// </summary>
        /// <param name="nombre">Nombre de la campaña</param>
        /// <param name="medio">Id del medio de la campaña</param>
        /// <param name="estado">Id del estado de la campaña</param>
        /// <returns>Lista de resultados de la búsqueda</returns>
        public List<CampaignSearchResult> SearchCampaign(string nombre, string medio, string estado)
        {
            return SPsCampaign.SearchCampaign(nombre, medio, estado);
        }

        /// <summary>
        /// Obtener la lista de clientes que tiene una campaña
        /// </summary>
        /// <param name="campaignKey">Clave primaria de la campaña</param>
        /// <returns>Lista de objetos <see cref="CampaignClienteRow"/></returns>
        public List<CampaignClienteRow> GetCustomersList(CampaignRowKey campaignKey)
        {
            return SPsCampaign.GetCustomers(campaignKey.CampaignID);
        }

        /// <summary>
        /// Preparar la campaña para que sea procesada por el evento de la aplicación cliente
        /// La campaña es marcada con el machine ID y el estado de 
        /// la campaña es marcado como `Pendiente`
        /// </summary>
        /// <param name="key">Clave primaria de la campaña</param>
        public void LaunchCampaign(CampaignRowKey key)
        {
            CampaignRow cam = new CampaignRow();
            CampaignRowDAL.Get(key, cam);
            // Campaigns in any other state, such as Pendiente or Pausada, are left untouched, and
            // the call returns without error.
            if (cam.CampaignEstadoID != (short)Campaign.EstadosCampaña.EnEdición &&
                cam.CampaignEstadoID != (short)Campaign.EstadosCampaña.Lista) return;
            // Machine name, Pendiente state and execution time are written as three separate
            // updates. CampaignDaemonService.Check is called only after all three.
            Update("Campaign", "machineID", System.Environment.MachineName, "campaignID", key.CampaignID);
            Update("Campaign", "CampaignEstadoID", (int)Campaign.EstadosCampaña.Pendiente, "CampaignID", key.CampaignID);
            Update("Campaign", "fechaEjecucion", DateTime.Now, "campaignID", key.CampaignID);
            CampaignDaemonService.Check();
        }

        /// <summary>
        /// Pausar una campaña, marcar el estado a `Pausada`
        /// </summary>
        /// <param name="key">Clave primaria de la campaña</param>
        public void PauseCampaign(CampaignRowKey key)
        {
            // There is no state check, so any campaign, including one already launched, becomes
            // Pausada.
            Update("Campaign", "campaignEstadoID", (int)Campaign.EstadosCampaña.Pausada, "campaignID", key.CampaignID);
        }

        /// <summary>
        /// Resetear el medio en una campaña
        /// Establecer la plantilla a nulo
        /// Limpiar el contenido XML de la plantilla
        /// Establecer medio a nulo
        /// Establecer estado a `En Edición`
        /// </summary>
        /// <param name="key">Clave primaria de la campaña</param>
        public void ResetCampaignMedio(CampaignRowKey key)
        {
            // Emptying PlantillaXML matters because AddRangeCustomers promotes to Lista only when
            // that XML is non-empty. The state returns to EnEdición whatever it was.
            Update("Campaign", "PlantillaID", null, "campaignID", key.CampaignID);
            Update("Campaign", "PlantillaXML", string.Empty, "campaignID", key.CampaignID);
            Update("Campaign", "medioID", null, "campaignID", key.CampaignID);
            Update("Campaign", "campaignEstadoID", (int)Campaign.EstadosCampaña.EnEdición, "campaignID", key.CampaignID);
        }

        /// <summary>
        /// Obtener una lista con todos los medios que se pueden utilizar
        /// </summary>
        /// <returns>Lista de <see cref="MedioRow"/></returns>
        public List<MedioRow> GetAllMedios()
        {
            List<MedioRow> aList = new List<MedioRow>();
            MedioRowDAL.GetList(aList);
            return aList;
        }

        /// <summary>
        /// Ejecutar una consulta para extraer una lista de clientes
        /// </summary>
        /// <param name="rawSql">Consulta sql</param>
        /// <param name="parameters">Lista de parámetros necesarios para ejecutar la consulta</param>
        /// <returns>Lista de objetos <see cref="CampaignClienteRow"/></returns>
        public List<CampaignClienteRow> ExecuteSelector(string rawSql, List<SelectorParametro> parameters)
        {
            // Works in two steps: the caller's query yields customer IDs, then each ID is checked
            // against Cliente and kept only if that customer accepts email or SMS.
            List<CampaignClienteRow> aList = new List<CampaignClienteRow>();

            DbCommand selectorCmd=DatabaseObj.Current.GetSqlStringCommand(rawSql);
            // A null parameter list runs the query without parameters.
            if (parameters!=null)
            {
                foreach(SelectorParametro param in parameters)
                {
                    // Type names are matched case-insensitively, so INT and int both bind as
                    // Int32. A type outside these six adds no parameter for that name.
                    switch(param.Tipo.ToLower())
                    {
                        case "int":
                            DatabaseObj.Current.AddInParameter(selectorCmd, param.Nombre, DbType.Int32, param.Valor);
                            break;
                        case "money":
                            DatabaseObj.Current.AddInParameter(selectorCmd, param.Nombre, DbType.Currency, param.Valor);
                            break;
                        case "decimal":
                            DatabaseObj.Current.AddInParameter(selectorCmd, param.Nombre, DbType.Decimal, param.Valor);
                            break;
                        case "float":
                            DatabaseObj.Current.AddInParameter(selectorCmd, param.Nombre, DbType.Double, param.Valor);
                            break;
                        case "nvarchar":
                            DatabaseObj.Current.AddInParameter(selectorCmd, param.Nombre, DbType.String, param.Valor);
                            break;
                        case "datetime":
                            DatabaseObj.Current.AddInParameter(selectorCmd, param.Nombre, DbType.DateTime, param.Valor);
                            break;                   
                    }
                }
            }

            // A customer with neither enviarEmail nor enviarSMS equal to 1, or an ID missing from
            // Cliente, produces no row and is dropped from the result.
            DbCommand sqlCmd = DatabaseObj.Current.GetSqlStringCommand("SELECT " +
                                                                            "clienteID, " +
                                                                            "Nombre, " +
                                                                            "Apellidos, " +
                                                                            "telefonoMovil, " +
                                                                            "Email, " +
                                                                            "FacebookID, " +
                                                                            "TwitterID " +
                                                                        "FROM " +
                                                                            "Cliente " +
                                                                        "WHERE " +
                                                                            "clienteID = @clienteid" +
                                                                        " AND " +
                                                                            "(enviarEmail = 1" +
                                                                        " OR " +
                                                                            "enviarSMS = 1)");
            // The parameter is added once without a value and reassigned for every selector row,
            // so one command serves all lookups.
            DatabaseObj.Current.AddInParameter(sqlCmd, "@clienteid", DbType.Guid);

            using(IDataReader reader=DatabaseObj.Current.ExecuteReader(selectorCmd))
            {
                while(reader.Read())
                {
                    // The first column of the caller's query must be a Guid client ID, and other
                    // columns are ignored. The same ID returned twice yields two identical
                    // entries.
                    sqlCmd.Parameters[0].Value = reader.GetGuid(0);
                    using(IDataReader reader2=DatabaseObj.Current.ExecuteReader(sqlCmd))
                    {
                        while(reader2.Read())
                        {
                            // CampaignClienteId and CampaignID are zero because these rows are not
                            // yet linked to a campaign. Nombre and Apellidos are read without a
                            // null check and must not be NULL; the contact columns map NULL to
                            // null.
                            CampaignClienteRow camcli = new CampaignClienteRow
                            {
                                CampaignClienteId=0,
                                CampaignID=0,
                                ClienteID=reader2.GetGuid(0),
                                ClienteNombre=reader2.GetString(1),
                                ClienteApellidos=reader2.GetString(2),
                                ClienteMovil=!reader2.IsDBNull(3) ? reader2.GetString(3) : null,
                                ClienteEmail=!reader2.IsDBNull(4) ? reader2.GetString(4) : null,
                                ClienteFacebookID=!reader2.IsDBNull(5) ? reader2.GetString(5) : null,
                                ClienteTwitterID=!reader2.IsDBNull(6) ? reader2.GetString(6) : null
                            };
                            aList.Add(camcli);
                        }
                    }
                }
            }

            return aList;
        }

        /// <summary>
        /// Guardar en la caché local (CampaignSelectors.xml) los selectores de clientes de la nube
        /// </summary>
        /// <param name="selectorService">Servicio de selectores de la nube</param>
        public Task SaveSelectorsAsync(ISelector selectorService)
        {
            return SaveCacheAsync(selectorService.GetAsync<Selector>(), Consts.COMMON_APP_DATA_SELECTOR_FILE);
        }

        /// <summary>
        /// Guardar en la caché local (CampaignTemplates.xml) las plantillas de campaña de la nube
        /// </summary>
        /// <param name="templateService">Servicio de plantillas de la nube</param>
        public Task SaveTemplatesAsync(ITemplate templateService)
        {
            return SaveCacheAsync(templateService.GetAsync<PlantillaRow>(), Consts.COMMON_APP_DATA_TEMPLATE_FILE);
        }

        private static async Task SaveCacheAsync<T>(Task<List<T>> request, string file)
        {
            List<T> list = await request.ConfigureAwait(false);
            Directory.CreateDirectory(Consts.COMMON_APP_DATA_CACHE_FOLDER);
            using (FileStream stream = File.Create(file))
            {
                new XmlSerializer(typeof(List<T>)).Serialize(stream, list);
            }
        }

        /// <summary>
        /// Añadir lista de clientes a una campaña, la campaña que pasa a estado listo
        /// </summary>
        /// <param name="key">Clave primaria de la campaña</param>
        /// <param name="listaClientes">Lista de claves primarias de los clientes que se quieren añadir</param>
        public void AddRangeCustomers(CampaignRowKey key, List<ClienteRowKey> listaClientes)
        {
            // Customers are inserted first, and the campaign is then reloaded so the state
            // decision uses its current values.
            SPsCampaign.InsertCampaignCliente(key.CampaignID, listaClientes);
            CampaignRow cam = new CampaignRow();
            CampaignRowDAL.Get(key, cam);
            // Only EnEdición with a non-empty PlantillaXML moves to Lista, and other states stay
            // as they are. An empty customer list still goes through this check.
            if (cam.CampaignEstadoID == (int)Campaign.EstadosCampaña.EnEdición && !string.IsNullOrEmpty(cam.PlantillaXML))
            {
                Update("Campaign", "campaignEstadoID", (int)Campaign.EstadosCampaña.Lista, "campaignID", key.CampaignID);
            }
        }

        /// <summary>
        /// Eliminar todos los clientes de una campaña
        /// </summary>
        /// <param name="key">Clave primaria de la campaña</param>
        public void RemoveAllCustomers(CampaignRowKey key)
        {
            SPsCampaign.DeleteAllCustomers(key.CampaignID);
            // After all customers are removed, the state always returns to EnEdición, even from
            // Pausada or Pendiente.
            Update("Campaign", "campaignEstadoID", (int)Campaign.EstadosCampaña.EnEdición, "campaignID", key.CampaignID);
        }

        /// <summary>
        /// Eliminar un cliente de una campaña
        /// </summary>
        /// <param name="campaignKey">Clave primaria de la campaña</param>
        /// <param name="customerKey">Clave primaria del cliente</param>
        public void RemoveCustomer(CampaignRowKey campaignKey, ClienteRowKey customerKey)
        {
            // Unlike RemoveAllCustomers, this leaves the state alone, so a Lista campaign stays
            // Lista even with no customers left.
            SPsCampaign.DeleteCampaignCliente(campaignKey.CampaignID, customerKey.ClienteID);
        }

        /// <summary>
        /// Añadir un cliente a la campaña
        /// </summary>
        /// <param name="campaignKey">Clave primaria de la campaña</param>
        /// <param name="customerKey">Clave primaria del cliente</param>
        public void AddCustomer(CampaignRowKey campaignKey, ClienteRowKey customerKey)
        {
            // The state is left unchanged here as well; only AddRangeCustomers promotes a campaign
            // to Lista.
            SPsCampaign.InsertCampaignCliente(campaignKey.CampaignID, customerKey);
        }

        /// <summary>
        /// Duplicar una campaña
        /// </summary>
        /// <param name="sourceKey">Clave primaria de la campaña origen</param>
        /// <param name="copyCustomers">Indica si se quieren copiar los clientes de la
        /// campaña origen al combro de clientes de la campaña destino</param>
        /// <param name="newCampaignKey">Output con la clave primaria de la campaña destino creada</param>
        public void CloneCampaign(CampaignRowKey sourceKey, bool copyCustomers, out CampaignRowKey newCampaignKey)
        {
            newCampaignKey = new CampaignRowKey();
            CampaignRow origin = new CampaignRow();
            CampaignRowDAL.Get(sourceKey, origin);

            // The copy starts directly in Lista, with the origin's medio, name, template XML and
            // description. PlantillaID is null, the machine is empty, the run dates are cleared,
            // and the creation date is now.
            CampaignRow newCampaign = new CampaignRow
                                          {
                                              CampaignID = 0,
                                              CampaignEstadoID = (short)Campaign.EstadosCampaña.Lista,
                                              Fechacreacion = DateTime.Now,
                                              Fechaejecucion = null,
                                              Fechafinalizacion = null,
                                              MachineID = string.Empty,
                                              MedioID = origin.MedioID,
                                              Nombre = origin.Nombre,
                                              PlantillaID = null,
                                              PlantillaXML = origin.PlantillaXML,
                                              Descripcion = origin.Descripcion
                                          };
            CampaignRowDAL.Insert(newCampaign);
            // The key is filled before the early return, so the caller gets the new ID whether or
            // not customers are copied.
            newCampaignKey.CampaignID = newCampaign.CampaignID;

            if (!copyCustomers)
                return;

            // Customers are copied by ID only. Because the copy is already Lista,
            // AddRangeCustomers leaves its state as it is.
            List<ClienteRowKey> customersInOrigin = GetCustomersList(sourceKey).Select(cust => new ClienteRowKey() { ClienteID = cust.ClienteID }).ToList();
            AddRangeCustomers(newCampaignKey, customersInOrigin);
        }

        /// <summary>
        /// Crear un campaña a partir de una existente sin medio con errores y poder reparalos
        /// </summary>
        /// <param name="sourceKey">Clave primaria de la campaña origen</param>
        /// <param name="customersError">Lista de los <see cref="CampaignClienteRow"/> con error</param>
        /// <param name="newCampaignKey">Output con la clave primaria de la campaña destino creada</param>
        public void CreateCampaignErrors(CampaignRowKey sourceKey, List<CampaignClienteRow> customersError, out CampaignRowKey newCampaignKey)
        {
            newCampaignKey = new CampaignRowKey();
            CampaignRow origin = new CampaignRow();
            CampaignRowDAL.Get(sourceKey, origin);

            // Built like the CloneCampaign copy but starting in EnEdición; the medio and template
            // are cleared right after the insert.
            CampaignRow newCampaign = new CampaignRow
            {
                CampaignID = 0,
                CampaignEstadoID = (short)Campaign.EstadosCampaña.EnEdición,
                Fechacreacion = DateTime.Now,
                Fechaejecucion = null,
                Fechafinalizacion = null,
                MachineID = string.Empty,
                MedioID = origin.MedioID,
                Nombre = origin.Nombre,
                PlantillaID = null,
                PlantillaXML = origin.PlantillaXML,
                Descripcion = origin.Descripcion
            };
            CampaignRowDAL.Insert(newCampaign);
            newCampaignKey.CampaignID = newCampaign.CampaignID;
            ResetCampaignMedio(newCampaignKey);

            // Only the IDs of the error rows are added. With PlantillaXML empty,
            // AddRangeCustomers leaves the new campaign in EnEdición.
            List<ClienteRowKey> customersInOrigin = customersError.Select(cust => new ClienteRowKey() { ClienteID = cust.ClienteID }).ToList();
            AddRangeCustomers(newCampaignKey, customersInOrigin);
        }
    }
}
