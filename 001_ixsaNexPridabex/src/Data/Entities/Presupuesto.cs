/*
 * Extends the quote header with its lines and the full customer object. Cliente is set
 * independently of the inherited ClienteID, so nothing here keeps the two in step.
 */
using System.Collections.Generic;

namespace ixsaNex.Pridabex.Data.Entities
{
    public class Presupuesto : PresupuestoRow
    {
        private List<PresupuestoLinea> _lineas;
        private Cliente _cliente;

        public List<PresupuestoLinea> Lineas
        {
            get
            {
                return _lineas;
            }
            set
            {
                _lineas = value;
            }
        }

        public Cliente Cliente
        {
            get
            {
                return _cliente;
            }
            set
            {
                _cliente = value;
            }
        }
    }
}
