/*
 * Holds one employee's output summary: the name and EmpleadoID, ticket participation counts, the
 * numbers of products, servicios and bonos sold, and sales sums by kind, by Peluqueria and
 * Estetica, and overall. It also holds the shares of servicios for Hombre and Mujer. Every figure
 * is a non-nullable int or double, so missing data shows as 0 rather than null. Each property
 * reads and writes its public field, and no member computes or checks another.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    /// <summary>
    /// Summary description for ProduccionHistory.
    /// </summary>
    public class ProduccionHistory
    {
        #region Private properties
        #endregion

        #region public properties
        public string _empleado;

        public string Empleado
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _empleado; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _empleado = value; }
        }

        /// <summary>
        /// EmpleadoID is a Guid held apart from the Empleado display name, and nothing ties the two
        /// together. Names are plain strings with no uniqueness rule here, so match rows by
        /// EmpleadoID.
        /// </summary>
        public Guid _empleadoID;

        public Guid EmpleadoID
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _empleadoID; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _empleadoID = value; }
        }

        /// <summary>
        /// ParticipacionTicket and ParticipacionTicketProducto are separate ints, and this class
        /// does not say whether one includes the other.
        /// </summary>
        public int _participacionTicket;

        public int ParticipacionTicket
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _participacionTicket; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _participacionTicket = value; }
        }

        public int _participacionTicketProducto;

        public int ParticipacionTicketProducto
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _participacionTicketProducto; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _participacionTicketProducto = value; }
        }

        /// <summary>
        /// The three sold counts are non-nullable ints, so a new instance reports 0 for each, and
        /// "0 sold" looks the same as "never filled".
        /// </summary>
        public int _numProductosVendidos;

        public int NumProductosVendidos
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _numProductosVendidos; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _numProductosVendidos = value; }
        }

        public int _numServiciosVendidos;

        public int NumServiciosVendidos
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _numServiciosVendidos; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _numServiciosVendidos = value; }
        }

        public int _numBonosVendidos;

        public int NumBonosVendidos
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _numBonosVendidos; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _numBonosVendidos = value; }
        }

        /// <summary>
        /// The sales sums are double, while CajaTicketStat uses Decimal?, so comparing them needs
        /// an explicit cast. Double sums are also inexact: 0.1 + 0.2 gives 0.30000000000000004
        /// rather than 0.3.
        /// </summary>
        public double _sumVentaProductos;

        public double SumVentaProductos
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _sumVentaProductos; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _sumVentaProductos = value; }
        }

        public double _sumVentaServicios;

        public double SumVentaServicios
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _sumVentaServicios; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _sumVentaServicios = value; }
        }

        public double _sumVentaBonos;

        public double SumVentaBonos
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _sumVentaBonos; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _sumVentaBonos = value; }
        }

        /// <summary>
        /// SumVentaPeluqueria and SumVentaEstetica split sales in a different way from the product,
        /// servicio and bono sums. Nothing here makes either split add up to SumVentaTotal.
        /// </summary>
        public double _sumVentaPeluqueria;

        public double SumVentaPeluqueria
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _sumVentaPeluqueria; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _sumVentaPeluqueria = value; }
        }

        public double _sumVentaEstetica;

        public double SumVentaEstetica
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _sumVentaEstetica; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _sumVentaEstetica = value; }
        }

        /// <summary>
        /// SumVentaTotal is assigned, not summed. With products 40, servicios 60 and bonos 0, it
        /// still holds only what was set, not 100.
        /// </summary>
        public double _sumVentaTotal;

        public double SumVentaTotal
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _sumVentaTotal; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _sumVentaTotal = value; }
        }

        /// <summary>
        /// PorcServicioHombre and PorcServicioMujer are independent doubles, and the class does not
        /// force them to add up to 100 or to 1.
        /// </summary>
        public double _porcServicioHombre;

        public double PorcServicioHombre
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _porcServicioHombre; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _porcServicioHombre = value; }
        }

        public double _porcServicioMujer;

        public double PorcServicioMujer
        {
            //Obtiene la informacion correspondiente a una columna de la base de datos
            get { return _porcServicioMujer; }

            //Asigna la informacion en una columna especifica de la base de datos
            set { _porcServicioMujer = value; }
        }

        #endregion
    }
}
