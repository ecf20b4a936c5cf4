/*
 * Holds one received order in a history list: an int key, a date, the invoice number, the total
 * and the state as text. It matches PedidoRealizadoHistoryRow field for field, plus NumFactura.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    public class PedidoRecibidoHistoryRow
    {
        public PedidoRecibidoHistoryRow()
        {
        }

        #region variables privadas
        /// <summary>
        /// The key is named PedidoID in both row types, so the name alone does not tell a placed
        /// order's key from a received one.
        /// </summary>
        public int _pedidoID;
        public DateTime _fecha;
        public string _numFactura;
        /// <summary>
        /// Total is a non-nullable decimal and reads 0 when unset.
        /// </summary>
        public decimal _total;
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
        public string NumFactura
        {
            get { return this._numFactura; }
            set { this._numFactura = value; }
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
