/*
 * Declares the system operations the program calls through Service.Sistema: start-up (database
 * creation or update and the background services), company, taxes, cash-movement concepts,
 * technical-record concepts, security profiles, parameters, points expiry and backups.
 * SistemaService implements them; the same object also answers Service.Common.
 */
using System.Collections.Generic;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.Biz
{
    public interface ISistema
    {
        void InitSystem();
        bool IsForecastDatabase { get; }
        EmpresaRow GetEmpresa();
        ImpuestoRow GetImpuesto(ImpuestoRowKey key);
        List<ImpuestoRow> GetAllImpuesto();
        List<ImpuestoRow> GetAllImpuestoOnlyIva();
        List<CajaMovimientoConceptoRow> GetAllCajaMovimientoConcepto();
        void AddCajaMovimientoConcepto(CajaMovimientoConceptoRow concepto, out CajaMovimientoConceptoRowKey key);
        List<FichaTecnicoConceptoRow> GetAllFichaTecnicoConceptoAutomatico();
        PerfilSeguridadRow GetPerfilSeguridad(PerfilSeguridadRowKey key);
        List<PerfilSeguridadRow> GetAllPerfilSeguridad();
        T GetParametro<T>(Parameters parametro);
        void CaducarPuntosByCliente(ClienteRow cliente, int? meses, bool soloSiNoActualizadoHoy, bool recalcularPuntosCaducados);
        bool BackUp(bool addDate);
        void RestoreBackup(string path);
    }
}
