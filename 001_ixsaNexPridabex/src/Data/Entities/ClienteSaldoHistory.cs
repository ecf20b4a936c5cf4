/*
 * Holds one movement of a customer's balance: its own ID, the customer Guid, the time, the amount,
 * the ticket it came from, an optional ClienteSaldoMovimientoPago value, and a concept text.
 * Fields are public and each is read and written by a matching property with no checks, so the
 * sign and meaning of Importe depend on the filling code.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    /// <summary>
    /// Summary description for ClienteSaldoHistory.
    /// </summary>
    public class ClienteSaldoHistory
    {
        #region Private properties
        #endregion

        #region public properties
        public int _clienteSaldoMovimientoID;

        public int ClienteSaldoMovimientoID
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _clienteSaldoMovimientoID; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _clienteSaldoMovimientoID = value; }
        }

        public Guid _clienteID;

        public Guid ClienteID
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _clienteID; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _clienteID = value; }
        }

        public DateTime _fechaHora;

        public DateTime FechaHora
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _fechaHora; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _fechaHora = value; }
        }

        /// <summary>
        /// Importe is a non-nullable decimal, so a movement whose amount was never set reads as 0.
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
        /// TicketID is a non-nullable int, so it has no null to mark a missing ticket, and a new
        /// row reports 0.
        /// </summary>
        public int _ticketID;

        public int TicketID
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _ticketID; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _ticketID = value; }
        }

        /// <summary>
        /// ClienteSaldoMovimientoPago is int?, so it can be null. The class does not check it
        /// against ClienteSaldoMovimientoID or any other record.
        /// </summary>
        public int? _clienteSaldoMovimientoPago;

        public int? ClienteSaldoMovimientoPago
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _clienteSaldoMovimientoPago; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _clienteSaldoMovimientoPago = value; }
        }

        public String _concepto;

        public String Concepto
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _concepto; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _concepto = value; }
        }

        #endregion
    }
}
