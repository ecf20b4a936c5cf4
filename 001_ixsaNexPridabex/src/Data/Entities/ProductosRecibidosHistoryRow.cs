/*
 * Holds one product line of received-goods history: the name, an optional quantity, and the last
 * and current cost.
 */
namespace ixsaNex.Pridabex.Data.Entities
{
    public class ProductosRecibidosHistoryRow
    {
        public ProductosRecibidosHistoryRow()
        {
        }

        public string _nombre;
        /// <summary>
        /// The quantity is a double?, so a received amount like 1.5 fits here, unlike the int? in
        /// ProductosPedidosHistoryRow.
        /// </summary>
        public double? _cantidad;
        /// <summary>
        /// Both costs are nullable, and comparing them with &lt; or &gt; gives false whenever
        /// either one is null.
        /// </summary>
        public decimal? _ultimoCoste;
        public decimal? _costeActual;

        public string Nombre
        {
            get { return this._nombre; }
            set { this._nombre = value; }
        }
        public double? Cantidad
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
