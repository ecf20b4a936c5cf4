/*
 * Holds one placed order in a history list: an int key, a date, the total and the state as text,
 * each behind a pass-through property.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    public class PedidoRealizadoHistoryRow
    {
        public PedidoRealizadoHistoryRow()
        {
        }

        #region variables privadas
        public int _pedidoID;
        public DateTime _fecha;
        public decimal _total;
        /// <summary>
        /// Estado is plain text. Unlike PedidoRecibidoHistoryRow, this row has no invoice number.
        /// </summary>
        public string _estado;
        #endregion

        public int PedidoID
        {
            get { return this._pedidoID; }
            set { this._pedidoID = value; }
        }
        public DateTime Fecha
        {
            get { return this._fecha; }
            set { this._fecha = value; }
        }
        public decimal Total
        {
            get { return this._total; }
            set { this._total = value; }
        }
        public string Estado
        {
            get { return this._estado; }
            set { this._estado = value; }
        }
    }
}
