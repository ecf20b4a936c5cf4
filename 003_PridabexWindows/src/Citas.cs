/*
 * Wraps an agenda row as a read-only appointment view, passing most fields straight through from
 * the row. Phone and full name prefer the values stored on the row and fall back to the client
 * record. That record is fetched through the sales service the first time it is needed and then
 * cached, so reading either fallback can trigger a service call.
 */
using System;
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Source.Base;

namespace Pridabex.Windows
{
    public class Citas
    {
        private AgendaRow _cita;
        /// <summary>
        /// Cached client, null until Client is first read and never reset afterwards.
        /// </summary>
        private Cliente _cliente;
        /// <summary>
        /// Constructor de clase.
        /// </summary>
        /// <param name="cita">La cita.</param>
        public Citas(AgendaRow cita)
        {
            _cita = cita;
        }

        /// <summary>
        /// La cita ID.
        /// </summary>
        public int? AgendaID
        {
            get { return _cita.AgendaID; }
        }

        /// <summary>
        /// La fecha de la cita.
        /// </summary>
        public DateTime FechaCita
        {
            get { return _cita.FechaInicio; }
        }

        /// <summary>
        /// Conseguir el telefono.
        /// </summary>
        public string TelefonoFijoMovil
        {
            get
            {
                // The row's phone wins when non-empty; otherwise the client's fixed and mobile
                // numbers are joined, e.g. fixed "911" and mobile "600" give "911/600".
                if (!string.IsNullOrEmpty(_cita.Tlf))
                    return _cita.Tlf;
                else
                    return string.Format("{0}/{1}", Client.TelefonoFijo, Client.TelefonoMovil);
            }
        }

        /// <summary>
        /// La observacion.
        /// </summary>
        public string Observaciones
        {
            get { return _cita.Observaciones; }
        }

        /// <summary>
        /// El ticket ID.
        /// </summary>
        public int? TicketID
        {
            get { return _cita.TicketID; }
        }

        /// <summary>
        /// Cita Recursiva.
        /// </summary>
        public int? CitaRecursivaID
        {
            get { return _cita.CitaRecursivaID; }
        }

        /// <summary>
        /// Conseguir el nombre.
        /// </summary>
        public string NombreCompleto
        {
            get
            {
                // The row's names are used if either one is non-empty, so a missing part leaves a
                // stray space, e.g. name "Ana" with no surname gives "Ana ".
                if (!string.IsNullOrEmpty(_cita.NombreCliente) || !string.IsNullOrEmpty(_cita.ApellidosCliente))
                    return string.Format("{0} {1}", _cita.NombreCliente, _cita.ApellidosCliente);
                else
                    return string.Format("{0} {1}", Client.Nombre, Client.Apellidos);
            }
        }

        /// <summary>
        /// Conseguir el Cliente.
        /// </summary>
        public Cliente Client
        {
            get
            {
                if (_cliente == null)
                {
                    ClienteRowKey key = new ClienteRowKey();
                    // An appointment with no client ID resolves to a generic client: a true Sexo
                    // parameter picks the male constant, false the female one.
                    if (!_cita.ClienteID.HasValue)
                        key.ClienteID = Parameters.Default.Sexo ? Const.ClienteVariosHombre : Const.ClienteVariosMujer;
                    else
                        key.ClienteID = _cita.ClienteID.Value;
                    // The result is stored as returned; if the service returns null, the next read
                    // fetches again.
                    _cliente = Service.Venta.GetCliente(key);
                }
                return _cliente;
            }
        }

        /// <summary>
        /// ID del recurso.
        /// </summary>
        public Guid? RecursoID 
        {
            get { return _cita.RecursoID; }
        }
    }
}
