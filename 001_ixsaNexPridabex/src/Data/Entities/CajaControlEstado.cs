/*
 * Holds one cash-register history entry together with its register. It carries the history key,
 * the register's key and name, an optional date, an optional employee Guid and nickname, an
 * optional amount, a concept and an int type. It has the same columns as CajaEstado plus CajaID
 * and Nombre, minus Factor, and its fields are public.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    public class CajaControlEstado
    {
        public CajaControlEstado()
        {
        }
        public int _cajaHistoricoID;
        public DateTime? _fecha;
        /// <summary>
        /// CajaID is a plain int, so an entry always holds some register key, 0 if never set.
        /// </summary>
        public int _cajaID;
        public Guid? _empleadoID;
        public string _empleadoApodo;
        public decimal? _importe;
        public string _concepto;
        public string _nombre;
        /// <summary>
        /// Tipo is stored as given; this type holds no list of valid values.
        /// </summary>
        public int _tipo;

        public int CajaHistoricoID
        {
            get { return this._cajaHistoricoID; }
            set { this._cajaHistoricoID = value; }
        }
        public int CajaID
        {
            get { return this._cajaID; }
            set { this._cajaID = value; }
        }
        public string Nombre
        {
            get { return this._nombre; }
            set { this._nombre = value; }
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
    }
}
