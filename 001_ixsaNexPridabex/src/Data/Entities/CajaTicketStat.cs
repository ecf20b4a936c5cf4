/*
 * Holds one set of till figures: ticket counts, plus sales totals for products, servicios and
 * bonos, each total also split into Peluqueria and Estetica parts. Every value sits in a public
 * field, and a property reads and writes that same field, so code may use either path and sees the
 * same data. Nothing is computed, checked or kept in step here. All members are nullable, so null
 * means no figure was given, which is not the same as zero.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    /// <summary>
    /// Summary description for CajaTicketStat.
    /// </summary>
    public class CajaTicketStat
    {
        #region Private properties
        #endregion

        #region public properties
        public Int32? _numTickets;

        /// <summary>
        /// NumTickets is Int32?, and C# lifted arithmetic yields null when either side is null (for
        /// example 5 + null gives null), so use GetValueOrDefault when adding counts.
        /// </summary>
        public Int32? NumTickets
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _numTickets; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _numTickets = value; }
        }

        /// <summary>
        /// NumTicketsCancelados is kept on its own and this class does not link it to NumTickets,
        /// so the caller must work out any net count.
        /// </summary>
        public Int32? _numTicketsCancelados;

        public Int32? NumTicketsCancelados
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _numTicketsCancelados; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _numTicketsCancelados = value; }
        }

        public Decimal? _totalVentasProducto;

        /// <summary>
        /// TotalVentasProducto is not tied to its Peluqueria and Estetica parts. Setting the parts
        /// to 30 and 20 leaves the total at whatever was last assigned, not 50, so set all three
        /// together.
        /// </summary>
        public Decimal? TotalVentasProducto
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _totalVentasProducto; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _totalVentasProducto = value; }
        }

        public Decimal? _totalVentasProductoPeluqueria;

        public Decimal? TotalVentasProductoPeluqueria
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _totalVentasProductoPeluqueria; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _totalVentasProductoPeluqueria = value; }
        }

        public Decimal? _totalVentasProductoEstetica;

        public Decimal? TotalVentasProductoEstetica
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _totalVentasProductoEstetica; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _totalVentasProductoEstetica = value; }
        }

        public Decimal? _totalVentasServicio;

        /// <summary>
        /// The servicio totals follow the same rule: TotalVentasServicio is stored as given and
        /// never summed from its two parts.
        /// </summary>
        public Decimal? TotalVentasServicio
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _totalVentasServicio; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _totalVentasServicio = value; }
        }

        public Decimal? _totalVentasServicioPeluqueria;

        public Decimal? TotalVentasServicioPeluqueria
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _totalVentasServicioPeluqueria; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _totalVentasServicioPeluqueria = value; }
        }

        public Decimal? _totalVentasServicioEstetica;

        public Decimal? TotalVentasServicioEstetica
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _totalVentasServicioEstetica; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _totalVentasServicioEstetica = value; }
        }


        public Decimal? _totalVentasBono;

        /// <summary>
        /// The bono totals are also independent of their parts, so the code that fills them must
        /// keep the three bono fields in line.
        /// </summary>
        public Decimal? TotalVentasBono
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _totalVentasBono; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _totalVentasBono = value; }
        }

        public Decimal? _totalVentasBonoPeluqueria;

        public Decimal? TotalVentasBonoPeluqueria
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _totalVentasBonoPeluqueria; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _totalVentasBonoPeluqueria = value; }
        }

        public Decimal? _totalVentasBonoEstetica;

        /// <summary>
        /// These sales totals are Decimal?, while ProduccionHistory and FacturacionProduccion use
        /// double. Moving a value between them needs an explicit cast, because C# has no implicit
        /// conversion between decimal and double.
        /// </summary>
        public Decimal? TotalVentasBonoEstetica
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _totalVentasBonoEstetica; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _totalVentasBonoEstetica = value; }
        }

        #endregion
    }
}
