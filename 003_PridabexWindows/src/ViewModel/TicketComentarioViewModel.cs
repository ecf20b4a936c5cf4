/*
 * Loads the last non-deleted comment of one ticket line in the constructor and edits its text
 * through Mensaje. AceptarCommand is enabled unless the dialog comes from the history and no
 * comment exists; Aceptar updates or adds the comment and then sets IsDialogClose to true.
 */
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Source;
using System;
using System.Linq;
using System.Windows.Input;

namespace Pridabex.Windows.ViewModel
{
    /// <summary>
    /// The comment of a ticket line. Accepting saves the text: over the line's current comment when
    /// it has one, otherwise as a new comment by the logged-in employee. From the client's history
    /// (isHistorial) only an existing comment is edited.
    /// </summary>
    public class TicketComentarioViewModel : ViewModelBase
    {
        private readonly int _ticketLineaID;
        private readonly bool _isHistorial;
        private readonly TicketComentarioRow _comentario;
        private string _mensaje;
        private bool? _isDialogClose;
        private ICommand _aceptarCommand;

        public TicketComentarioViewModel(int ticketLineaID, bool isHistorial)
        {
            _ticketLineaID = ticketLineaID;
            _isHistorial = isHistorial;
            // LastOrDefault takes the last non-deleted comment in the order the service returns
            // them; with none, the text starts empty and a later accept adds a new row.
            _comentario = Service.Venta.GetTicketComentariosByTicketLineaID(ticketLineaID).LastOrDefault(c => !c.Eliminado);
            _mensaje = _comentario != null ? _comentario.Comentario : string.Empty;
        }

        public string Mensaje
        {
            get { return _mensaje; }
            set
            {
                _mensaje = value;
                OnPropertyChanged("Mensaje");
            }
        }

        public bool? IsDialogClose
        {
            get { return _isDialogClose; }
            private set
            {
                _isDialogClose = value;
                OnPropertyChanged("IsDialogClose");
            }
        }

        public ICommand AceptarCommand
        {
            // With isHistorial and no existing comment the command is disabled, so nothing can be
            // added from the history.
            get { return _aceptarCommand ?? (_aceptarCommand = new DelegateCommand(Aceptar, () => _comentario != null || !_isHistorial)); }
        }

        private void Aceptar()
        {
            if (_comentario != null)
            {
                // The text is saved as it is, even when empty, over the existing comment's row,
                // found by its ticketcomentarioID.
                Service.Common.Update("TicketComentario", "comentario", Mensaje, "ticketcomentarioID", _comentario.TicketComentarioID);
            }
            else if (!string.IsNullOrWhiteSpace(Mensaje) && Security.Current != null)
            {
                // A new comment needs non-blank text and a logged-in employee; otherwise nothing
                // is saved, yet the dialog still closes.
                TicketComentarioRowKey key;
                Service.Venta.AddTicketComentario(new TicketComentarioRow
                {
                    TicketLineaID = _ticketLineaID,
                    Fecha = DateTime.Now,
                    EmpleadoID = Security.Current.EmpleadoID,
                    Comentario = Mensaje
                }, out key);
            }
            IsDialogClose = true;
        }
    }
}
