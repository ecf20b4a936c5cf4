/*
 * Holds one cash movement made by an employee: the register key, date, employee Guid and nickname,
 * amount, concept and an optional conversion factor. Unlike in CajaEstado, the amount, date and
 * employee are non-nullable here, so each reads a default value rather than null when unset.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    public class CajaMovimientoEmpleado
    {
        public CajaMovimientoEmpleado()
        {
        }

        public int _cajaID;
        public DateTime _fecha;
        public Guid _empleadoID;
        public string _empleadoApodo;
        public decimal _importe;
        public string _concepto;
        /// <summary>
        /// FactorConversion is stored beside Importe and is never applied to it here; Importe stays
        /// exactly as given.
        /// </summary>
        public decimal? _factorConversion;

        #region Propiedades

        public int CajaID
        {
            get { return this._cajaID; }
            set { this._cajaID = value; }
        }
        public DateTime Fecha
        {
            get { return this._fecha; }
            set { this._fecha = value; }
        }
        public Guid EmpleadoID
        {
            get { return this._empleadoID; }
            set { this._empleadoID = value; }
        }
        public string EmpleadoApodo
        {
            get { return this._empleadoApodo; }
            set { this._empleadoApodo = value; }
        }
        public decimal Importe
        {
            get { return this._importe; }
            set { this._importe = value; }
        }
        public string Concepto
        {
            get { return this._concepto; }
            set { this._concepto = value; }
        }
        public decimal? FactorConversion
        {
            get { return this._factorConversion; }
            set { this._factorConversion = value; }
        }
        #endregion
    }
}
