/*
 * Fixed key strings under which forecast parameters are stored in the ForecastParameter table.
 */
namespace ixsaNex.Pridabex.Biz
{
    public class ForecastParameter
    {
        /// <summary>
        /// The upper-case values match the keys UpdateForecastParam inserts and the keys
        /// GetPrevision compares exactly.
        /// </summary>
        public new const string Name = "NAME";
        public new const string Description = "DESCRIPTION";
        public new const string Status = "STATUS";
        public new const string PagoTarjeta = "CHECKOUT_CREDITCARD";
        public new const string PagoCredito = "CHECKOUT_CREDIT";
        public new const string CantidadDescuento = "CANTIDAD_DESCUENTO";
        public new const string CreatedOn = "CREATEDON";
        public new const string ModifiedOn = "MODIFIEDON";
    }
}
