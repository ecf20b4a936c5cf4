/*
 * Edits the comment of one ticket line, identified by its ID and a history flag, both passed to
 * the view model that becomes the data context.
 */
using System.Windows;
using System.Windows.Controls;
using Pridabex.Windows.ViewModel;
using Pridabex.Windows.Source;

namespace Pridabex.Windows
{
    /// <summary>
    /// Ventana de comentario de una linea del ticket
    /// </summary>
    public partial class TicketComentario : Window
    {
        private TicketComentarioViewModel _model;

        public TicketComentario(int ticketLineaID, bool isHistorial)
        {
            InitializeComponent();

            //Creamos el modelo
            _model = new TicketComentarioViewModel(ticketLineaID, isHistorial);
            DataContext = _model;

            // The message box gets initial focus only when the TecladoVirtual parameter is off.
            if (!Parameters.Default.TecladoVirtual)
            {
                this.txtMensaje.Focus();
            }
        }
    }
}
