/*
 * Holds one cash-register history entry for the state view. It carries the entry's key, an
 * optional date, the employee's Guid and nickname, an optional amount, a concept text, an int type
 * and an optional factor. The fields are private, so reads and writes go only through the
 * properties.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    public class CajaEstado
    {
        public CajaEstado()
        {
        }

        private int _cajaHistoricoID;
        private DateTime? _fecha;
        /// <summary>
        /// EmpleadoID is nullable here, unlike in CajaMovimientoEmpleado, so an entry may carry no
        /// employee.
        /// </summary>
        private Guid? _empleadoID;
        private string _empleadoApodo;
        private decimal? _importe;
        private string _concepto;
        /// <summary>
        /// Tipo is a plain int whose values are not checked here; it reads 0 until set.
        /// </summary>
        private int _tipo;
        private decimal? _factor;

        #region Propiedades
        public int CajaHistoricoID
        {
            get { return this._cajaHistoricoID; }
            set { this._cajaHistoricoID = value; }
        }
        public DateTime? Fecha
        {
            get { return this._fecha; }
            set { this._fecha = value; }
        }
        public Guid? EmpleadoID
        {
            get { return this._empleadoID; }
            set { this._empleadoID = value; }
        }
        public string EmpleadoApodo
        {
            get { return this._empleadoApodo; }
            set { this._empleadoApodo = value; }
        }
        public decimal? Importe
        {
            get { return this._importe; }
            set { this._importe = value; }
        }
        public string Concepto
        {
            get { return this._concepto; }
            set { this._concepto = value; }
        }
        public int Tipo
        {
            get { return this._tipo; }
            set { this._tipo = value; }
        }
        public decimal? Factor
        {
            get { return this._factor; }
            set { this._factor = value; }
        }
        #endregion
    }
}
