/*
 * Plain holders for sales report rows: totals per product family, per-product and per-service
 * sales lines tied to a ticket and a time, per-ticket amounts split into product, service and bono
 * parts, and a monthly total with its month name. Each class only stores values through get/set
 * pairs over public fields, with no checks or computation, so any percentage, profit or total
 * arrives already computed by whoever fills it. Nullable members stay null when the source had no
 * value, while non-nullable ones such as Pvp and TicketID fall back to zero when never set.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    /// <summary>
    /// One row per product family: its id, its name, the units sold in Cantidad and the money taken
    /// in Ventas. The properties read and write the public fields directly, so setting either the
    /// field or the property changes the same value.
    /// </summary>
    public class VentaFamilia
    {

        #region Definiciones 
        public int _familiaId;
        public string _familia;
        public int _cantidad;
        public decimal _ventas;
        #endregion

        #region Propiedades

        public int FamiliaId
        {
            get { return _familiaId; }
            set { _familiaId = value; }
        }

        public string Familia
        {
            get { return _familia; }
            set { _familia = value; }
        }

        public int Cantidad
        {
            get { return _cantidad; }
            set { _cantidad = value; }
        }

        public decimal Ventas
        {
            get { return _ventas; }
            set { _ventas = value; }
        }

        #endregion
    }

    /// <summary>
    /// One sales line for a product on a ticket. Quantity, cost, totals, percentages, profit and
    /// time are nullable, so they stay null when unset, while Pvp and TicketID default to 0.
    /// </summary>
    public class VentaProductoHistoryDate
    {

        #region Definiciones 
        /// <summary>
        /// ProductoID exposes this long field as Int64, which is the same type, so no conversion
        /// happens.
        /// </summary>
        public long _productoID;
        public string _nombre;
        public int? _cantidadVendida;
        public double? _porcCantidadVendida;
        public decimal? _coste;
        public decimal _pvp;
        public decimal? _totalVentas;
        public double? _porcTotalVentas;
        public decimal? _beneficio;
        /// <summary>
        /// Because this is nullable, a line with no recorded time keeps null rather than a default
        /// date.
        /// </summary>
        public DateTime? _fechaHora;
        public int _ticketID;
        #endregion

        #region Propiedades

        public Int64 ProductoID
        {
            get { return _productoID; }
            set { _productoID = value; }
        }

        public string Nombre
        {
            get { return _nombre; }
            set { _nombre = value; }
        }

        public int? CantidadVendida
        {
            get { return _cantidadVendida; }
            set { _cantidadVendida = value; }
        }

        public double? PorcCantidadVendida
        {
            get { return _porcCantidadVendida; }
            set { _porcCantidadVendida = value; }
        }

        public decimal? Coste
        {
            get { return _coste; }
            set { _coste = value; }
        }

        public decimal Pvp
        {
            get { return _pvp; }
            set { _pvp = value; }
        }

        public decimal? TotalVentas
        {
            get { return _totalVentas; }
            set { _totalVentas = value; }
        }

        public double? PorcTotalVentas
        {
            get { return _porcTotalVentas; }
            set { _porcTotalVentas = value; }
        }

        public decimal? Beneficio
        {
            get { return _beneficio; }
            set { _beneficio = value; }
        }

        public DateTime? FechaHora
        {
            get { return _fechaHora; }
            set { _fechaHora = value; }
        }

        public int TicketID
        {
            get { return _ticketID; }
            set { _ticketID = value; }
        }
        #endregion
    }

    /// <summary>
    /// Same shape as the product line, keyed by ServicioID, with no profit member.
    /// </summary>
    public class VentaServicioHistoryDate
    {

        #region Definiciones 
        public long _servicioID;
        public string _nombre;
        public int? _cantidadVendida;
        public double? _porcCantidadVendida;
        public decimal? _coste;
        public decimal _pvp;
        public decimal? _totalVentas;
        public double? _porcTotalVentas;
        public DateTime? _fechaHora;
        public int _ticketID;
        #endregion

        #region Propiedades

        public Int64 ServicioID
        {
            get { return _servicioID; }
            set { _servicioID = value; }
        }

        public string Nombre
        {
            get { return _nombre; }
            set { _nombre = value; }
        }

        public int? CantidadVendida
        {
            get { return _cantidadVendida; }
            set { _cantidadVendida = value; }
        }

        public double? PorcCantidadVendida
        {
            get { return _porcCantidadVendida; }
            set { _porcCantidadVendida = value; }
        }

        public decimal? Coste
        {
            get { return _coste; }
            set { _coste = value; }
        }

        public decimal Pvp
        {
            get { return _pvp; }
            set { _pvp = value; }
        }

        public decimal? TotalVentas
        {
            get { return _totalVentas; }
            set { _totalVentas = value; }
        }

        public double? PorcTotalVentas
        {
            get { return _porcTotalVentas; }
            set { _porcTotalVentas = value; }
        }

        public DateTime? FechaHora
        {
            get { return _fechaHora; }
            set { _fechaHora = value; }
        }

        public int TicketID
        {
            get { return _ticketID; }
            set { _ticketID = value; }
        }
        #endregion
    }

    /// <summary>
    /// Holds the amounts for one ticket. ImporteTotal is stored as given and is not derived here
    /// from the product, service and bono parts.
    /// </summary>
    public class VentaTicketHistory
    {

        #region Definiciones 
        public Guid _clienteID;
        public DateTime? _fechaHora;
        public decimal? _importeProducto;
        public decimal? _importeServicio;
        public decimal? _importeBono;
        public decimal? _importeTotal;
        public int _ticketID;
        #endregion

        #region Propiedades

        public Guid ClienteID
        {
            get { return _clienteID; }
            set { _clienteID = value; }
        }

        public DateTime? FechaHora
        {
            get { return _fechaHora; }
            set { _fechaHora = value; }
        }


        public decimal? ImporteProducto
        {
            get { return _importeProducto; }
            set { _importeProducto = value; }
        }

        public decimal? ImporteServicio
        {
            get { return _importeServicio; }
            set { _importeServicio = value; }
        }

        public decimal? ImporteBono
        {
            get { return _importeBono; }
            set { _importeBono = value; }
        }

        public decimal? ImporteTotal
        {
            get { return _importeTotal; }
            set { _importeTotal = value; }
        }

        public int TicketID
        {
            get { return _ticketID; }
            set { _ticketID = value; }
        }
        #endregion
    }
    /// <summary>
    /// A total paired with a month name and, optionally, a date.
    /// </summary>
    public class VentasInforme
    {
        private decimal _total;
        private DateTime _fecha;
        private string _nombreMes;

        public VentasInforme(decimal t, string nombre, DateTime date)
        {
            _total = t;
            _nombreMes = nombre;
            _fecha = date;
        }

        /// <summary>
        /// This constructor leaves _fecha at default(DateTime), which is DateTime.MinValue, until
        /// Fecha is set. Code reading Fecha cannot tell an unset date from that value.
        /// </summary>
        public VentasInforme(decimal t, string nombre)
        {
            _total = t;
            _nombreMes = nombre;
        }

        /// <summary>
        /// Total and NombreMes can be changed after construction, so the values given to the
        /// constructor are not fixed.
        /// </summary>
        public decimal Total
        {
            get { return _total; }
            set { _total = value; }
        }

        public string NombreMes
        {
            get { return _nombreMes; }
            set { _nombreMes = value; }
        }

        public DateTime Fecha
        {
            get
            {
                return _fecha;
            }

            set
            {
                _fecha = value;
            }
        }
    }
}
