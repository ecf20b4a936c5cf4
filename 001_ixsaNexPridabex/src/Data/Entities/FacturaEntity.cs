/*
 * Holds one row of the Factura table, and a key class holding only FacturaID. A row keeps the
 * client's Guid together with copies of their name, NIF and address as strings, plus the employee,
 * the moment, the tax amount and the total. ImporteImpuesto and Total are stored independently, so
 * neither is derived from the other or from any lines.
 */
using System;
using ixsaNex.Pridabex.Data.Entities;

namespace ixsaNex.Pridabex.Data.Entities
{
    /// <summary>
    ///  Entity class for table 'Factura'.
    /// </summary>
    [Serializable]
    public class FacturaRow
    {
        /// <summary>
        /// Holds 0 on a new row until assigned.
        /// </summary>
        private int _facturaID;
        /// <summary>
        ///  Entity property from database table column 'FacturaID'.
        /// </summary>
        public int FacturaID
        {
            get { return _facturaID; }
            set { _facturaID = value; }
        }

        /// <summary>
        /// A string separate from the int FacturaID, null until set, and the class never compares
        /// the two.
        /// </summary>
        private string _facturaCode;
        public string FacturaCode
        {
            get { return _facturaCode; }
            set { _facturaCode = value; }
        }

        /// <summary>
        /// Non-nullable Guid, so every row carries a client value, and it is kept apart from the
        /// copied client strings below.
        /// </summary>
        private Guid _clienteID;
        /// <summary>
        ///  Entity property from database table column 'ClienteID'.
        /// </summary>
        public Guid ClienteID
        {
            get { return _clienteID; }
            set { _clienteID = value; }
        }

        /// <summary>
        /// These client strings are held on the row itself, so changing them does not touch
        /// ClienteID and the reverse holds too.
        /// </summary>
        private string _clienteNombreApellidos;
        /// <summary>
        ///  Entity property from database table column 'ClienteNombreApellidos'.
        /// </summary>
        public string ClienteNombreApellidos
        {
            get { return _clienteNombreApellidos; }
            set { _clienteNombreApellidos = value; }
        }

        private string _clienteNif;
        /// <summary>
        ///  Entity property from database table column 'ClienteNif'.
        /// </summary>
        public string ClienteNif
        {
            get { return _clienteNif; }
            set { _clienteNif = value; }
        }

        private string _clienteDomicilio;
        /// <summary>
        ///  Entity property from database table column 'ClienteDomicilio'.
        /// </summary>
        public string ClienteDomicilio
        {
            get { return _clienteDomicilio; }
            set { _clienteDomicilio = value; }
        }

        private string _clienteCP;
        /// <summary>
        ///  Entity property from database table column 'ClienteCP'.
        /// </summary>
        public string ClienteCP
        {
            get { return _clienteCP; }
            set { _clienteCP = value; }
        }

        private string _clienteProvincia;
        /// <summary>
        ///  Entity property from database table column 'ClienteProvincia'.
        /// </summary>
        public string ClienteProvincia
        {
            get { return _clienteProvincia; }
            set { _clienteProvincia = value; }
        }

        private string _clientePoblacion;
        /// <summary>
        ///  Entity property from database table column 'ClientePoblacion'.
        /// </summary>
        public string ClientePoblacion
        {
            get { return _clientePoblacion; }
            set { _clientePoblacion = value; }
        }

        /// <summary>
        /// Non-nullable, unlike AperturaCajonHistoricoRow.EmpleadoID, so a Guid? from there needs
        /// .Value or a null check before assignment.
        /// </summary>
        private Guid _empleadoID;
        /// <summary>
        ///  Entity property from database table column 'EmpleadoID'.
        /// </summary>
        public Guid EmpleadoID
        {
            get { return _empleadoID; }
            set { _empleadoID = value; }
        }

        /// <summary>
        /// Reads DateTime.MinValue until assigned.
        /// </summary>
        private DateTime _fechaHora;
        /// <summary>
        ///  Entity property from database table column 'FechaHora'.
        /// </summary>
        public DateTime FechaHora
        {
            get { return _fechaHora; }
            set { _fechaHora = value; }
        }

        /// <summary>
        /// Decimal amount stored as given, and it is not checked against Total.
        /// </summary>
        private decimal _importeImpuesto;
        /// <summary>
        ///  Entity property from database table column 'ImporteImpuesto'.
        /// </summary>
        public decimal ImporteImpuesto
        {
            get { return _importeImpuesto; }
            set { _importeImpuesto = value; }
        }

        /// <summary>
        /// Stored, not computed, so updating ImporteImpuesto leaves Total unchanged.
        /// </summary>
        private decimal _total;
        /// <summary>
        ///  Entity property from database table column 'Total'.
        /// </summary>
        public decimal Total
        {
            get { return _total; }
            set { _total = value; }
        }
        /// <summary>
        ///  Entity constructor for row 'Factura'..
        /// </summary>
        public FacturaRow()
        {
        }
    }

    /// <summary>
    ///  Row entity key class for table 'Factura'.
    /// </summary>
    [Serializable]
    public class FacturaRowKey
    {
        /// <summary>
        /// The key carries only FacturaID, so FacturaCode plays no part in addressing an invoice.
        /// </summary>
        private int _facturaID;
        /// <summary>
        ///  Entity property from database table column 'FacturaID'.
        /// </summary>
        public int FacturaID
        {
            get { return _facturaID; }
            set { _facturaID = value; }
        }
    }

}
