/*
 * Holds one forecast record: an identifier, a name, a description, a state text, card and credit
 * payment flags, a discount amount, and creation and last change times. All members are plain
 * properties over private fields, with no validation and no automatic timestamps. FechaCreacion
 * and UltimaModificacion therefore hold whatever the caller sets, and they default to
 * DateTime.MinValue.
 */
using System;
using System.Runtime.Serialization;


namespace ixsaNex.Pridabex.Data.Entities
{
    [DataContract]
    public class PrevisionRow
    {
        /// <summary>
        /// PrevisionID defaults to 0 for a new record, and PrevisionRowKey carries the same
        /// identifier on its own.
        /// </summary>
        private int _previsionID;
        private string _nombre;
        private string _descripcion;
        /// <summary>
        /// Estado is free text, and no set of allowed values is enforced here.
        /// </summary>
        private string _estado;
        /// <summary>
        /// The two payment flags are independent booleans, so both, either or neither can be true.
        /// Both default to false.
        /// </summary>
        private bool _pagoTarjeta;
        private bool _pagoCredito;
        /// <summary>
        /// CantidadDescuento is a decimal with no range check, so zero or negative values are
        /// stored as given.
        /// </summary>
        private decimal _cantidadDescuento;
        private DateTime _fechaCreacion;
        private DateTime _ultimaModificacion;


        public int PrevisionID
        {
            get
            {
                return _previsionID;
            }
            set
            {
                _previsionID = value;
            }
        }

        public string Nombre
        {
            get
            {
                return _nombre;
            }
            set
            {
                _nombre = value;
            }
        }

        public string Descripcion
        {
            get
            {
                return _descripcion;
            }
            set
            {
                _descripcion = value;
            }
        }

        public string Estado
        {
            get
            {
                return _estado;
            }
            set
            {
                _estado = value;
            }
        }

        public bool PagoTarjeta
        {
            get
            {
                return _pagoTarjeta;
            }
            set
            {
                _pagoTarjeta = value;
            }
        }

        public bool PagoCredito
        {
            get
            {
                return _pagoCredito;
            }
            set
            {
                _pagoCredito = value;
            }
        }

        public decimal CantidadDescuento
        {
            get
            {
                return _cantidadDescuento;
            }
            set
            {
                _cantidadDescuento = value;
            }
        }

        public DateTime FechaCreacion
        {
            get
            {
                return _fechaCreacion;
            }
            set
            {
                _fechaCreacion = value;
            }
        }

        public DateTime UltimaModificacion
        {
            get
            {
                return _ultimaModificacion;
            }
            set
            {
                _ultimaModificacion = value;
            }
        }
    }
}
