/*
 * Holds one product line of order history: the name, an optional ordered quantity, and the last
 * and current cost.
 */
namespace ixsaNex.Pridabex.Data.Entities
{
    public class ProductosPedidosHistoryRow
    {
        public ProductosPedidosHistoryRow()
        {
        }

        public string _nombre;
        /// <summary>
        /// Quantity is an int? here but a double? in ProductosRecibidosHistoryRow, so code that
        /// assumes one numeric type cannot serve both rows unchanged.
        /// </summary>
        public int? _cantidad;
        /// <summary>
        /// The two costs are stored separately; nothing here computes the difference between them.
        /// </summary>
        public decimal? _ultimoCoste;
        public decimal? _costeActual;

        public string Nombre
        {
            get { return this._nombre; }
            set { this._nombre = value; }
        }
        public int? Cantidad
        {
            get { return this._cantidad; }
            set { this._cantidad = value; }
        }
        public decimal? UltimoCoste
        {
            get { return this._ultimoCoste; }
            set { this._ultimoCoste = value; }
        }
        public decimal? CosteActual
        {
            get { return this._costeActual; }
            set { this._costeActual = value; }
        }
    }
}
