/*
 * Holds one bono sales row with its ticket identifier and time: the bono identifier, name,
 * quantity sold and its percentage, Pvp, sales total and its percentage. Each property reads and
 * writes a public field of the same meaning, so a value can be set either way with the same
 * effect.
 */
using System;

namespace ixsaNex.Pridabex.Data.Entities
{
    public class VentaBonoHistoryDate
    {
        public long _bonoID;
        public string _nombre;
        /// <summary>
        /// The quantity, totals, percentages and time are nullable, so a row without sales keeps
        /// null in them instead of 0. Pvp and the identifiers are not nullable and default to 0.
        /// </summary>
        public Nullable<int> _cantidadVendida;
        /// <summary>
        /// The percentages are stored, not computed. Nothing here derives PorcCantidadVendida from
        /// CantidadVendida or PorcTotalVentas from TotalVentas, so the caller must fill both sides.
        /// </summary>
        public Nullable<double> _porcCantidadVendida;
        /// <summary>
        /// Pvp is decimal while the percentages are double, so mixing them needs an explicit
        /// conversion.
        /// </summary>
        public decimal _pvp;
        public Nullable<decimal> _totalVentas;
        public Nullable<double> _porcTotalVentas;
        public Nullable<DateTime> _fechaHora;
        public int _ticketID;

        public long BonoID
        {
            get
            {
                return _bonoID;
            }
            set
            {
                _bonoID = value;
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

        public Nullable<int> CantidadVendida
        {
            get
            {
                return _cantidadVendida;
            }
            set
            {
                _cantidadVendida = value;
            }
        }

        public Nullable<double> PorcCantidadVendida
        {
            get
            {
                return _porcCantidadVendida;
            }
            set
            {
                _porcCantidadVendida = value;
            }
        }

        public decimal Pvp
        {
            get
            {
                return _pvp;
            }
            set
            {
                _pvp = value;
            }
        }

        public Nullable<decimal> TotalVentas
        {
            get
            {
                return _totalVentas;
            }
            set
            {
                _totalVentas = value;
            }
        }

        public Nullable<double> PorcTotalVentas
        {
            get
            {
                return _porcTotalVentas;
            }
            set
            {
                _porcTotalVentas = value;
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
