/*
 * Routes writes to the Bono table. A bonoid field goes to the inherited key handling, and every
 * other field goes to the base preprocessing.
 */
using System.Data.Common;


namespace ixsaNex.Pridabex.Biz.Customize
{
    internal class BonoCustomize : ItemDependCustomize
    {
        public BonoCustomize()
            : base("Bono")
        {
        }

        public override void PreProcessParameterValue(string fieldName, ref DbParameter param, string keyName, object key)
        {
            if (fieldName.ToLower() == "bonoid")
            {
                PreProcessKeyParameterValue(fieldName, ref param, keyName, key);
                return;
            }
            base.PreProcessParameterValue(fieldName, ref param, keyName, key);
        }
    }
}
