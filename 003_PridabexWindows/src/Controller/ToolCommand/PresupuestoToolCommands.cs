/*
 * Adds two commands for the current Presupuesto to the base edit commands: turning it into a sales
 * ticket, and printing it. Both commands are created the first time their property is read. They
 * take the Presupuesto from the controller cast to PresupuestoController, so any other controller
 * type fails the cast. RaiseCanExecutedChanged adds these two commands to the base refresh.
 */
using ixsaNex.Pridabex.Data.Entities;
using static Pridabex.Windows.Service;
using Pridabex.Windows.Source;
using System;
using System.Windows.Forms;
using System.Windows.Input;

namespace Pridabex.Windows.Controller.ToolCommand
{
    class PresupuestoToolCommands : ToolCommandsEditBase
    {
        DelegateCommand _createTicketCliente;
        DelegateCommand _print;

        public PresupuestoToolCommands(PresupuestoController controller) : base(controller)
        {
        }

        public ICommand CreateTicketCommand
        {
            get
            {
                if (_createTicketCliente == null)
                {
                    _createTicketCliente = new DelegateCommand(
                        CreateTicketCommandExecute,
                        CreateTicketCommandCanExecute);
                }
                return _createTicketCliente;
            }
        }

        protected virtual void CreateTicketCommandExecute()
        {
            var controller = (PresupuestoController)Controller;
            // These checks are stricter than CanExecute. The command can be enabled yet do nothing
            // when the Presupuesto has ID 0 or no client.
            if (controller.CurrentPresupuesto == null || controller.CurrentPresupuesto.PresupuestoID == 0 || controller.CurrentPresupuesto.Cliente == null) return;
            CajaHistoricoRow cajaRow = Venta.GetUltimoCajaHistorico(Source.CajaManager.Current.Key);
            // A ticket needs an open cash session. If the current register has no history row, or
            // its latest row has a closing date, the user is told and nothing else happens.
            if (cajaRow == null || cajaRow.FechaCierre.HasValue)
            {
                MessageBoxPridaBex.Show(Localization.TextResources.InfoCajaCerrada, "Pridabex", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            var cliente = controller.CurrentPresupuesto.Cliente;
            // The balance messages only inform the user; execution goes on to the ticket either
            // way. A balance of -25.50 is shown as a debt of 25.50 in the current culture's
            // currency format. A zero or null balance shows no message.
            if (cliente.Saldo.HasValue)
            {
                if (cliente.Saldo.Value < decimal.Zero)
                {
                    MessageBoxPridaBex.Show(
                       String.Format(Localization.TextResources.InfoClienteMoroso, cliente.Nombre, cliente.Apellidos, (decimal.Zero - cliente.Saldo.Value).ToString("c")),
                       "Pridabex",
                       MessageBoxButtons.OK,
                       MessageBoxIcon.Warning);
                }
                if (cliente.Saldo.Value > decimal.Zero)
                {
                    MessageBoxPridaBex.Show(
                       String.Format(Localization.TextResources.InfoClienteCuenta, cliente.Nombre, cliente.Apellidos, cliente.Saldo.Value.ToString("c")),
                       "Pridabex",
                       MessageBoxButtons.OK,
                       MessageBoxIcon.Information);
                }
            }
            // Switches to the sales screen, then builds a ticket from the Presupuesto, identified
            // by its ID alone.
            PantallaController.Show(typeof(VentaController));
            TicketManager.Current.AddTicketFromPresupuesto(new PresupuestoRowKey
            {
                PresupuestoID = controller.CurrentPresupuesto.PresupuestoID
            });

        }

        protected virtual bool CreateTicketCommandCanExecute()
        {
            var controller = (PresupuestoController)Controller;
            return controller.CurrentPresupuesto != null;
        }

        public ICommand PrintCommand
        {
            get
            {
                if (_print == null)
                {
                    _print = new DelegateCommand(
                        PrintCommandExecute,
                        PrintCommandCanExecute);
                }
                return _print;
            }
        }

        protected virtual void PrintCommandExecute()
        {
            var controller = (PresupuestoController)Controller;
            // Printing also needs a client, although PrintCommandCanExecute only checks for a
            // nonzero ID.
            if (controller.CurrentPresupuesto == null || controller.CurrentPresupuesto.PresupuestoID == 0 || controller.CurrentPresupuesto.Cliente == null) return;
            var print = new Source.Print();
            print.Presupuesto(controller.CurrentPresupuesto);

        }

        protected virtual bool PrintCommandCanExecute()
        {
            var controller = (PresupuestoController)Controller;
            return controller.CurrentPresupuesto != null && controller.CurrentPresupuesto.PresupuestoID != 0;
        }

        public override void RaiseCanExecutedChanged()
        {
            base.RaiseCanExecutedChanged();
            // The null checks are needed because each command exists only after its property
            // getter has been read once.
            _createTicketCliente?.RaiseCanExecuteChanged();
            _print?.RaiseCanExecuteChanged();
        }

    }
}
