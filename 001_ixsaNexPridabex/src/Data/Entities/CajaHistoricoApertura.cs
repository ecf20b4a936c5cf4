/*
 * Holds one cash-register opening history entry: its date, the employee as text and a description.
 * Unlike most rows nearby its fields are private, so values pass only through the properties.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    public class CajaHistoricoApertura
    {
        public CajaHistoricoApertura()
        {
        }

        private DateTime _fechaMov;
        private string _empleado;
        private string _Descripcion;

        public string Descripcion
        {
            get { return this._Descripcion; }
            set { this._Descripcion = value; }
        } 
        public DateTime FechaMov
        {
            get { return this._fechaMov; }
            set { this._fechaMov = value; }
        }
        public string Empleado
        {
            get { return this._empleado; }
            set { this._empleado = value; }
        }
    }
}
