/*
 * Routes writes to the Producto table. A productoid field goes to the inherited key handling, and
 * every other field goes to the base preprocessing.
 */
using System.Data.Common;


namespace ixsaNex.Pridabex.Biz.Customize
{
    internal class ProductoCustomize : ItemDependCustomize
    {
        public ProductoCustomize()
            : base("Producto")
        {
        }

        public override void PreProcessParameterValue(string fieldName, ref DbParameter param, string keyName, object key)
        {
            // The field name is matched without regard to case. Returning here keeps the base
            // handling from also running for the key field.
            if (fieldName.ToLower() == "productoid")
            {
                PreProcessKeyParameterValue(fieldName, ref param, keyName, key);
                return;
            }
            base.PreProcessParameterValue(fieldName, ref param, keyName, key);
        }
    }
}
