/*
 * Holds one cash movement: a nullable amount, an income flag and a nullable conversion factor,
 * each stored exactly as set.
 */
namespace ixsaNex.Pridabex.Data.Entities
{
    public class Movimiento
    {
        public Movimiento()
        {
        }

        public decimal? _importe;
        /// <summary>
        /// Importe keeps the sign it was given; the Ingreso flag is stored beside it and does not
        /// alter it.
        /// </summary>
        public bool _ingreso;
        public decimal? _factorConversion;

        #region Metodos
        public decimal? Importe
        {
            get { return this._importe; }
            set { this._importe = value; }
        }
        public bool Ingreso
        {
            get { return this._ingreso; }
            set { this._ingreso = value; }
        }

        public decimal? FactorConversion
        {
            get { return this._factorConversion; }
            set { this._factorConversion = value; }
        }


        #endregion
    }
}
