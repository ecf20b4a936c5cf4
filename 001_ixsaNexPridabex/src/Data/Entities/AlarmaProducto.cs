/*
 * Holds one product for a stock-alarm list: its long key, name, department, category and class
 * names, and the current, minimum and maximum stock. It only stores these values; nothing here
 * compares the stock with its limits.
 */
namespace ixsaNex.Pridabex.Data.Entities
{
    public class AlarmaProducto
    {
        public AlarmaProducto()
        {
        }
        public long _productoID;
        public string _nombre;
        public string _nombreDepartamento;
        public string _nombreCategoria;
        public string _nombreClase;
        /// <summary>
        /// All three stock figures are nullable doubles, so a missing limit stays null. A
        /// comparison such as Stock &lt; StockMinimo yields false whenever either side is null, so
        /// a row with no limit never trips such a test.
        /// </summary>
        public double? _stock;
        public double? _stockMinimo;
        public double? _stockMaximo;

        public long ProductoID
        {
            get { return this._productoID; }
            set { this._productoID = value; }
        }
        public string Nombre
        {
            get { return this._nombre; }
            set { this._nombre = value; }
        }
        public string NombreDepartamento
        {
            get { return this._nombreDepartamento; }
            set { this._nombreDepartamento = value; }
        }
        public string NombreCategoria
        {
            get { return this._nombreCategoria; }
            set { this._nombreCategoria = value; }
        }
        public string NombreClase
        {
            get { return this._nombreClase; }
            set { this._nombreClase = value; }
        }
        public double? Stock
        {
            get { return this._stock; }
            set { this._stock = value; }
        }
        public double? StockMinimo
        {
            get { return this._stockMinimo; }
            set { this._stockMinimo = value; }
        }
        public double? StockMaximo
        {
            get { return this._stockMaximo; }
            set { this._stockMaximo = value; }
        }
    }
}
