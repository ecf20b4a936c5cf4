/*
 * System services. InitSystem prepares the local database and starts the background services that
 * nothing else starts: it creates the database when there is none (DBCEManager.Init), checks that
 * it opens, and brings an older database up to the running version (Actualizacion). A database
 * more than one major version behind raises VersionObsoleteException. One major version behind
 * holds a licence key bound to that version's seed: when the key no longer validates, the update
 * stops with VersionMismatchException, so a new licence is needed. A failed update raises
 * UpdateDatabaseVersionException. Then the automatic backup, the campaign daemon and the sales
 * sync start; a sales sync that cannot start is logged and left out. The rest reads company,
 * tax, concept and profile rows and system parameters, expires client points and runs backups
 * through BackupService.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using ixsaNex.Pridabex.Biz.AppServices.Backup;
using ixsaNex.Pridabex.Biz.AppServices.Marketing;
using ixsaNex.Pridabex.Biz.AppServices.SyncSales;
using ixsaNex.Pridabex.Biz.Data;
using ixsaNex.Pridabex.DalCompact;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.Biz
{
    public class SistemaService : CommonService, ISistema
    {
        #region Inicio

        public void InitSystem()
        {
            DBCEManager.Init();
            using (DbConnection cnx = DBCEManager.CreateConnection())
            {
                if (cnx == null)
                    throw new DatabaseException("No ha sido posible la conexión con la BBDD");
            }

            var actualizacion = new Actualizacion();
            if (actualizacion.NecesitaActualizacion())
            {
                Version desde = actualizacion.GetVersion();
                Version actual = actualizacion.VersionAplicacion;
                if (desde.Major < actual.Major - 1)
                    throw new VersionObsoleteException(desde);
                if (desde.Major < actual.Major && !string.IsNullOrEmpty(GetParametroSistema(5).Valor) && !new LicensingService().IsValid())
                    throw new VersionMismatchException();
                try
                {
                    if (!actualizacion.UpdateOnlyDB())
                        throw new UpdateDatabaseVersionException(desde, "No se ha podido actualizar la base de datos");
                }
                catch (Exception ex) when (!(ex is UpdateDatabaseVersionException || ex is ExistsSyncScopeProvisioningException))
                {
                    throw new UpdateDatabaseVersionException(desde, ex.Message, ex);
                }
            }

            BackupService.Init();
            CampaignDaemonService.Init();
            // The sales sync needs the cloud client; when that cannot start, the program still
            // runs without it.
            try
            {
                SyncSalesService.Instance.Start();
            }
            catch (Exception ex)
            {
                global::Pridabex.Biz.Logging.Logger.Instance.Error(ex, "SistemaService->InitSystem");
            }
        }

        public bool IsForecastDatabase
        {
            get { return ForecastFileManager.IsForecast(DBCEManager.GetDbFilePath); }
        }

        #endregion

        #region Datos generales

        /// <summary>
        /// The company is the first row of Empresa.
        /// </summary>
        public EmpresaRow GetEmpresa()
        {
            var empresas = new List<EmpresaRow>();
            EmpresaRowDAL.GetList(empresas);
            return empresas[0];
        }

        public ImpuestoRow GetImpuesto(ImpuestoRowKey key)
        {
            var impuesto = new ImpuestoRow();
            ImpuestoRowDAL.Get(key, impuesto);
            return impuesto;
        }

        public List<ImpuestoRow> GetAllImpuesto()
        {
            var impuestos = new List<ImpuestoRow>();
            ImpuestoRowDAL.GetList(impuestos);
            return impuestos;
        }

        /// <summary>
        /// Taxes without a surcharge (recargo de equivalencia).
        /// </summary>
        public List<ImpuestoRow> GetAllImpuestoOnlyIva()
        {
            return GetAllImpuesto().Where(i => i.PorcRE == 0).ToList();
        }

        public List<CajaMovimientoConceptoRow> GetAllCajaMovimientoConcepto()
        {
            var conceptos = new List<CajaMovimientoConceptoRow>();
            CajaMovimientoConceptoRowDAL.GetList(conceptos);
            return conceptos;
        }

        public void AddCajaMovimientoConcepto(CajaMovimientoConceptoRow concepto, out CajaMovimientoConceptoRowKey key)
        {
            CajaMovimientoConceptoRowDAL.Insert(concepto);
            key = new CajaMovimientoConceptoRowKey { CajaMovimientoConceptoID = concepto.CajaMovimientoConceptoID };
        }

        public List<FichaTecnicoConceptoRow> GetAllFichaTecnicoConceptoAutomatico()
        {
            return SPs.GetFichaTecnicoConcepto();
        }

        public PerfilSeguridadRow GetPerfilSeguridad(PerfilSeguridadRowKey key)
        {
            var perfil = new PerfilSeguridadRow();
            PerfilSeguridadRowDAL.Get(key, perfil);
            return perfil;
        }

        public List<PerfilSeguridadRow> GetAllPerfilSeguridad()
        {
            var perfiles = new List<PerfilSeguridadRow>();
            PerfilSeguridadRowDAL.GetList(perfiles);
            return perfiles;
        }

        #endregion

        #region Parámetros

        public T GetParametro<T>(Parameters parametro)
        {
            return ParameterManager.GetParametro<T>(parametro);
        }

        /// <summary>
        /// Reads one system parameter row by id; a missing row throws ArgumentException.
        /// </summary>
        public ParametroSistemaRow GetParametroSistema(int parametroSistemaID)
        {
            var row = new ParametroSistemaRow();
            ParametroSistemaRowDAL.Get(new ParametroSistemaRowKey { ParametroSistemaID = parametroSistemaID }, row);
            return row;
        }

        #endregion

        #region Caducidad de puntos

        /// <summary>
        /// Points expire first in, first out: every point spent or already expired is taken from
        /// the oldest points earned, so the points earned more than meses months ago that are
        /// left over expire now, as one negative movement flagged IsPuntosCaducados. A null meses
        /// takes system parameter 73, and 0 means points do not expire. recalcularPuntosCaducados
        /// first gives back every earlier expiry (their movements are removed), so a longer or no
        /// validity returns points that a shorter one took. soloSiNoActualizadoHoy skips a client
        /// already processed today. The client row passed in gets the new points.
        /// </summary>
        public void CaducarPuntosByCliente(ClienteRow cliente, int? meses, bool soloSiNoActualizadoHoy, bool recalcularPuntosCaducados)
        {
            DateTime ahora = DateTime.Now;
            if (soloSiNoActualizadoHoy && cliente.FechaActualizacionPuntos.HasValue && cliente.FechaActualizacionPuntos.Value.Date == ahora.Date)
                return;
            if (!meses.HasValue)
            {
                try { meses = Convert.ToInt32(GetParametroSistema(73).Valor); }
                catch { meses = 0; }
            }

            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand("SELECT clientePuntosMovimientoID, clienteID, fechaHora, puntos, ticketID, IsPuntosCaducados, FechaCaducado FROM ClientePuntosMovimiento WHERE clienteID = @clienteID");
            DatabaseObj.Current.AddInParameter(cmd, "@clienteID", DbType.Guid, cliente.ClienteID);
            var movimientos = new List<ClientePuntosMovimientoRow>();
            using (IDataReader dr = DatabaseObj.Current.ExecuteReader(cmd))
            {
                while (dr.Read())
                {
                    var mov = new ClientePuntosMovimientoRow();
                    ClientePuntosMovimientoRowDAL.Read(mov, dr);
                    movimientos.Add(mov);
                }
            }

            double puntos = cliente.Puntos ?? 0;
            if (recalcularPuntosCaducados)
            {
                foreach (var caducado in movimientos.Where(m => m.IsPuntosCaducados && m.Puntos < 0).ToList())
                {
                    ClientePuntosMovimientoRowDAL.Delete(new ClientePuntosMovimientoRowKey { ClientePuntosMovimientoID = caducado.ClientePuntosMovimientoID });
                    puntos -= caducado.Puntos;
                    movimientos.Remove(caducado);
                }
            }

            if (meses.Value > 0)
            {
                DateTime limite = ahora.AddMonths(-meses.Value);
                double ganadosAntes = movimientos.Where(m => m.Puntos > 0 && m.FechaHora < limite).Sum(m => m.Puntos);
                double gastados = -movimientos.Where(m => m.Puntos < 0).Sum(m => m.Puntos);
                double caducan = Math.Min(Math.Round(ganadosAntes - gastados, 2, MidpointRounding.ToEven), puntos);
                if (caducan > 0)
                {
                    ClientePuntosMovimientoRowDAL.Insert(new ClientePuntosMovimientoRow
                    {
                        ClienteID = cliente.ClienteID,
                        FechaHora = ahora,
                        Puntos = -caducan,
                        IsPuntosCaducados = true,
                        FechaCaducado = ahora
                    });
                    puntos -= caducan;
                }
            }

            cliente.Puntos = Math.Round(puntos, 2, MidpointRounding.ToEven);
            cliente.FechaActualizacionPuntos = ahora;
            Update("Cliente", "puntos", cliente.Puntos, "clienteID", cliente.ClienteID);
            Update("Cliente", "fechaActualizacionPuntos", ahora, "clienteID", cliente.ClienteID);
        }

        #endregion

        #region Copias de seguridad

        public bool BackUp(bool addDate)
        {
            return BackupService.Backup(addDate);
        }

        public void RestoreBackup(string path)
        {
            BackupService.Restore(path);
        }

        #endregion
    }
}
