/*
 * Loads a ticket and its client once in the constructor, builds the printed form as a FlowDocument
 * for the view, and offers reprint and invoice commands. CreateInvoiceVisibility decides whether
 * the invoice button shows, while the command's own condition decides whether it is enabled.
 * Invoicing opens either the client screen to complete the data or the invoice screen for the
 * ticket, and then closes the dialog; answering No at either question leaves it open.
 */
using ixsaNex.Pridabex.Data.Entities;
using Pridabex.Windows.Controller;
using Pridabex.Windows.Localization;
using Pridabex.Windows.Source;
using Pridabex.Windows.Source.Base;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;

namespace Pridabex.Windows.ViewModel
{
    /// <summary>
    /// Shows one ticket as printed, and lets the user print it again or invoice it. The invoice
    /// button is offered only when mostrarFactura is set and the user may invoice.
    /// </summary>
    public class TicketClienteViewModel : ViewModelBase
    {
        private readonly Ticket _ticket;
        private readonly bool _mostrarFactura;
        private bool? _isDialogClose;
        private ICommand _printTicketCommand;
        private ICommand _createInvoiceCommand;

        public TicketClienteViewModel(TicketRowKey ticketRowKey, bool mostrarFactura)
        {
            _mostrarFactura = mostrarFactura;
            _ticket = Service.Venta.GetTicket(ticketRowKey);
            // The ticket's Cliente is filled here because CreateInvoice reads the NIF and address
            // from it.
            _ticket.Cliente = Service.Venta.GetCliente(new ClienteRowKey { ClienteID = _ticket.ClienteID });
            // Built once and exposed through a get-only property, so the view binds to a document
            // that is not rebuilt.
            TicketDocument = new PrintFlow().Ticket(new TicketItem(_ticket, null));
        }

        public FlowDocument TicketDocument { get; }

        public bool? IsDialogClose
        {
            get { return _isDialogClose; }
            private set
            {
                _isDialogClose = value;
                OnPropertyChanged("IsDialogClose");
            }
        }

        public Visibility CreateInvoiceVisibility
        {
            // No change is raised for this property, so the view settles the button's visibility
            // when it first reads it.
            get { return _mostrarFactura && Security.IsUserAllowTo(SecurityPermission.Facturacion) ? Visibility.Visible : Visibility.Collapsed; }
        }

        public ICommand PrintTicketCommand
        {
            // Reprints from the ticket loaded in the constructor, not from a fresh read.
            get { return _printTicketCommand ?? (_printTicketCommand = new DelegateCommand(() => new Print().Ticket(new TicketItem(_ticket, null), 0))); }
        }

        /// <summary>
        /// Cancelled tickets, refunds, tickets already invoiced and the generic clients cannot be
        /// invoiced.
        /// </summary>
        public ICommand CreateInvoiceCommand
        {
            get
            {
                // The condition reads the ticket loaded in the constructor, so a ticket invoiced
                // elsewhere meanwhile still counts as invoiceable until the view model is built
                // again.
                return _createInvoiceCommand ?? (_createInvoiceCommand = new DelegateCommand(CreateInvoice,
                    () => !_ticket.Cancelado && _ticket.TicketOriginalID == null && _ticket.FacturaID == null && !Const.IsClienteVarios(_ticket.ClienteID)));
            }
        }

        /// <summary>
        /// An invoice needs the client's NIF and full address; without them the user may go to the
        /// client's record instead.
        /// </summary>
        private void CreateInvoice()
        {
            Cliente cli = _ticket.Cliente;
            var par = new Dictionary<string, object>();
            // Any one of the five fields null or empty sends the user to the client record
            // instead; a field holding only spaces counts as filled.
            if (string.IsNullOrEmpty(cli.Nif) || string.IsNullOrEmpty(cli.Domicilio) || string.IsNullOrEmpty(cli.Cp) || string.IsNullOrEmpty(cli.Poblacion) || string.IsNullOrEmpty(cli.Provincia))
            {
                if (MessageBoxPridaBex.Show("Para realizar una factura el cliente debe tener definidos su NIF y su dirección completa. ¿Quiere introducir dichos datos ahora?", "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) != MessageBoxResult.Yes)
                    return;
                par.Add("clienteID", cli.ClienteID);
                // The client screen gets the client's id under clienteID; the ticket is not
                // invoiced on this path.
                PantallaController.Show(typeof(ClienteController), par);
            }
            else
            {
                if (MessageBoxPridaBex.Show(TextResources.QuestionFacturaTicket, "Pridabex", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) != MessageBoxResult.Yes)
                    return;
                par.Add("ticketID", _ticket.TicketID);
                // No invoice is written here; the ticket id is handed under ticketID to the screen
                // that FacturaController shows.
                PantallaController.Show(typeof(FacturaController), par);
            }
            // Reached only after a Yes on either path, so the dialog closes whichever screen was
            // opened.
            IsDialogClose = true;
        }
    }
}
