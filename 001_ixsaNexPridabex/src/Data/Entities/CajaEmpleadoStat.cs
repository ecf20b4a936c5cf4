/*
 * Holds one employee's cash figures: total sales, a sales percentage and a commission total, all
 * stored as given.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    public class CajaEmpleadoStat
    {
        public CajaEmpleadoStat()
        {
        }
        public Guid _empleadoID;
        public decimal _totalVenta;
        /// <summary>
        /// The percentage is a nullable double and is not computed here from TotalVenta. Whatever
        /// scale the caller used, such as 25 or 0.25, is kept unchanged.
        /// </summary>
        public double? _porcVentas;
        public decimal? _totalComisiones;


        public Guid EmpleadoID
        {
            get { return this._empleadoID; }
            set { this._empleadoID = value; }
        }
        public decimal TotalVenta
        {
            get { return this._totalVenta; }
            set { this._totalVenta = value; }
        }
        public double? PorcVentas
        {
            get { return this._porcVentas; }
            set { this._porcVentas = value; }
        }
        public decimal? TotalComisiones
        {
            get { return this._totalComisiones; }
            set { this._totalComisiones = value; }
        }
    }
}
