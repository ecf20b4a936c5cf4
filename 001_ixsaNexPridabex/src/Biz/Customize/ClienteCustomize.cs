/*
 * Guards the Cliente table against recommendation loops: a write of recomendadoPor that would
 * make the client her own recommender, directly or through the recommenders above her, raises
 * InvalidOperationException before anything is written.
 */
using System;
using System.Data;
using System.Data.Common;
using ixsaNex.Pridabex.Biz.Data;

namespace ixsaNex.Pridabex.Biz.Customize
{
    internal class ClienteCustomize : TableCustomize
    {
        public ClienteCustomize()
            : base("Cliente")
        {
        }

        public override void PreProcessParameterValue(string fieldName, ref DbParameter param, string keyName, object key)
        {
            if (fieldName.ToLower() != "recomendadopor") return;

            // Walks up the chain of recommenders from the new one; a null ends it.
            object recomendador = param.Value;
            while (recomendador is Guid)
            {
                if (recomendador.Equals(key))
                    throw new InvalidOperationException("Un cliente no puede estar recomendado a sí mismo, directa o indirectamente");
                DbCommand cmd = DatabaseObj.Current.GetSqlStringCommand("SELECT recomendadoPor FROM Cliente WHERE clienteID = @key");
                DatabaseObj.Current.AddInParameter(cmd, "@key", DbType.Guid, recomendador);
                recomendador = DatabaseObj.Current.ExecuteScalar(cmd);
            }
        }
    }
}
