/*
 * Guards the Empleado table so that at least one manager remains: a write that would take the
 * last active, not deleted employee with perfilSeguridadID 1 out of that profile, deactivate or
 * delete him raises MinGerenteConstraintException before anything is written.
 */
using System;
using System.Data;
using System.Data.Common;
using ixsaNex.Pridabex.Biz.Data;
using ixsaNex.Pridabex.DalCompact;

namespace ixsaNex.Pridabex.Biz.Customize
{
    internal class EmpleadoCustomize : TableCustomize
    {
        private const int PERFIL_GERENTE = 1;

        public EmpleadoCustomize()
            : base("Empleado")
        {
        }

        public override void PreProcessParameterValue(string fieldName, ref DbParameter param, string keyName, object key)
        {
            bool dejaDeSerGerente;
            switch (fieldName.ToLower())
            {
                case "perfilseguridadid":
                    dejaDeSerGerente = param.Value == DBNull.Value || Convert.ToInt32(param.Value) != PERFIL_GERENTE;
                    break;
                case "activo":
                    dejaDeSerGerente = param.Value == DBNull.Value || !Convert.ToBoolean(param.Value);
                    break;
                case "eliminado":
                    dejaDeSerGerente = param.Value != DBNull.Value && Convert.ToBoolean(param.Value);
                    break;
                default:
                    return;
            }
            if (!dejaDeSerGerente) return;

            DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand(
                "SELECT COUNT(*) FROM Empleado WHERE empleadoID = @key AND perfilSeguridadID = 1 AND eliminado = 0 AND activo = 1");
            DatabaseObj.Current.AddInParameter(cmd, "@key", DbType.Guid, key);
            int numGerentes;
            SPs.GetNumGerentes(out numGerentes);
            if (Convert.ToInt32(DatabaseObj.Current.ExecuteScalar(cmd)) > 0 && numGerentes <= 1)
                throw new MinGerenteConstraintException();
        }
    }
}
