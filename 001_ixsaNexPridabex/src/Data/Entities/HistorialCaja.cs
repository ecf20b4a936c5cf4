/*
 * Holds one cash-register history amount: an int payment-type key with a nullable total and
 * nullable change, each passed straight through a property.
 */
namespace ixsaNex.Pridabex.Data.Entities
{
    public class HistorialCaja
    {
        public HistorialCaja()
        {
        }

        /// <summary>
        /// PagoTipoID is a plain int, so unlike the amounts it cannot be null and reads 0 if unset.
        /// </summary>
        public int _pagoTipoID;
        public decimal? _total;
        public decimal? _cambio;

        public int PagoTipoID
        {
            get { return this._pagoTipoID; }
            set { this._pagoTipoID = value; }
        }

        public decimal? Total
        {
            get { return this._total; }
            set { this._total = value; }
        }

        public decimal? Cambio
        {
            get { return this._cambio; }
            set { this._cambio = value; }
        }
    }
}
