/*
 * Holds one consumption line for a customer: the customer identifier, date and time, item name,
 * amount, up to two employee names and the ticket identifier. Two read-only properties join the
 * employee names for display, one in full and one cut to four characters per name. Both are
 * recomputed on every read.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    /// <summary>
    /// Información básica para el listado de líneas de consumo.
    /// </summary>
    public class VentaConsumoHistory
    {
        private Guid _clienteID;
        private Nullable<DateTime> _fechaHora;
        private string _nombre;
        /// <summary>
        /// Importe and FechaHora are nullable, so a line without an amount or a time keeps null.
        /// </summary>
        private Nullable<decimal> _importe;
        private string _empleado1;
        private string _empleado2;
        private int _ticketID;


        public Guid ClienteID
        {
            get
            {
                return _clienteID;
            }
            set
            {
                _clienteID = value;
            }
        }

        public Nullable<DateTime> FechaHora
        {
            get
            {
                return _fechaHora;
            }
            set
            {
                _fechaHora = value;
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

        public Nullable<decimal> Importe
        {
            get
            {
                return _importe;
            }
            set
            {
                _importe = value;
            }
        }

        public string Empleado1
        {
            get
            {
                return _empleado1;
            }
            set
            {
                _empleado1 = value;
            }
        }

        public string Empleado2
        {
            get
            {
                return _empleado2;
            }
            set
            {
                _empleado2 = value;
            }
        }

        /// <summary>
        /// Nombre del empleado.
        /// </summary>
        public string Empleado
        {
            get
            {
                // With no second employee, only the first is returned, and that may itself be
                // null. Otherwise both are joined, so "abc" and "def" give "abc / def".
                if (string.IsNullOrEmpty(_empleado2))
                {
                    return _empleado1;
                }

                return string.Format("{0} / {1}", _empleado1, _empleado2);
            }
        }


        public string EmpleadoShort
        {
            get
            {
                string resultado = string.Empty;

                // A single employee is returned whole, without truncation.
                if (string.IsNullOrEmpty(_empleado2))
                {
                    resultado = _empleado1;
                }
                else
                {
                    // Takes at most the first four characters, so "abcdef" becomes "abcd" and "ab"
                    // stays "ab". This works because the length passed to Substring is capped at
                    // the string's own length.
                    string emp1 = _empleado1 == null ? string.Empty : _empleado1.Substring(0, _empleado1.Length < 4 ? _empleado1.Length : 4);
                    string emp2 = _empleado2.Substring(0, _empleado2.Length < 4 ? _empleado2.Length : 4);

                    // Example: "abcdef" and "ghijkl" give "abcd / ghij".
                    resultado = string.Format("{0} / {1}", emp1, emp2);
                }

                return resultado;
            }
        }

        public int TicketID
        {
            get
            {
                return _ticketID;
            }
            set
            {
                _ticketID = value;
            }
        }
    }
}
