/*
 * Holds one movement of an employee's balance: its ID, the time, a concept text, the amount and
 * the ticket ID. It is laid out like ClienteSaldoHistory but has no person ID and no link to
 * another movement. All values pass through properties over public fields unchanged.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    /// <summary>
    /// Summary description for EmpleadoSaldoHistory.
    /// </summary>
    public class EmpleadoSaldoHistory
    {
        #region Private properties
        #endregion

        #region public properties
        public int _empleadoSaldoMovimientoID;

        public int EmpleadoSaldoMovimientoID
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _empleadoSaldoMovimientoID; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _empleadoSaldoMovimientoID = value; }
        }

        public DateTime _fechaHora;

        public DateTime FechaHora
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _fechaHora; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _fechaHora = value; }
        }

        public string _concepto;

        public string Concepto
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _concepto; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _concepto = value; }
        }

        /// <summary>
        /// Importe is a non-nullable decimal that defaults to 0, and this class gives no rule for
        /// the sign of a movement.
        /// </summary>
        public decimal _importe;

        public decimal Importe
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _importe; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _importe = value; }
        }

        /// <summary>
        /// TicketID is a non-nullable int, so there is no null to mark a movement without a ticket,
        /// and a new row reports 0.
        /// </summary>
        public int _ticketID;

        public int TicketID
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _ticketID; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _ticketID = value; }
        }

        #endregion
    }
}
