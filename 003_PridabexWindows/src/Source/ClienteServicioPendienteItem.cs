/*
 * Wraps a pending client service entity so its fields can be read for display, adding a text form
 * of the expiry date.
 */
using System;
using ixsaNex.Pridabex.Data.Entities;

namespace Pridabex.Windows.Source
{
    internal class ClienteServicioPendienteItem
    {
        private readonly ClienteServicioPendiente _clienteServicioPendiente;

        /// <summary>
        /// The reference is stored without a null check, so every property throws if it is null.
        /// </summary>
        public ClienteServicioPendienteItem(ClienteServicioPendiente clienteServicioPendiente)
        {
            _clienteServicioPendiente = clienteServicioPendiente;
        }

        public Int64? ServicioID
        {
            get { return _clienteServicioPendiente.ServicioID; }
        }

        public string Nombre
        {
            get { return _clienteServicioPendiente.Nombre; }
        }

        public Int32? NumUsosPendientes
        {
            get { return _clienteServicioPendiente.NumUsosPendientes; }
        }

        public DateTime? FechaCaducidad
        {
            get { return _clienteServicioPendiente.FechaCaducidad; }
        }

        public string FechaCaducidadString
        {
            get
            {
                // A missing expiry date shows as empty text; otherwise the date uses the current
                // culture's short date pattern.
                if (!_clienteServicioPendiente.FechaCaducidad.HasValue)
                    return string.Empty;
                return _clienteServicioPendiente.FechaCaducidad.Value.ToShortDateString();
            }
        }
    }
}
