/*
 * Holds one employee's sales summary: a Guid, a name, an optional count and an optional sales
 * total.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    public class VentaEmpleadoHistory
    {
        public VentaEmpleadoHistory()
        {
        }
        public Guid _empleadoID;
        public string _nombre;
        /// <summary>
        /// Count and total are both nullable and independent. Nothing here derives one from the
        /// other, so a row may have a count but no total.
        /// </summary>
        public int? _cantidad;
        public decimal? _totalVentas;

        public Guid EmpleadoID
        {
            get { return this._empleadoID; }
            set { this._empleadoID = value; }
        }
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
        public decimal? TotalVentas
        {
            get { return this._totalVentas; }
            set { this._totalVentas = value; }
        }
    }
}
