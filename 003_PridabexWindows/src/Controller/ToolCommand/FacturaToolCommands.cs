/*
 * Provides the invoice toolbar commands (save-and-print, print and a second print) on top of the
 * shared edit commands, each created on first use around a FacturaController. Save is available
 * only while a new invoice is being added, and both print commands only outside that state, so
 * save and print are never enabled together. RaiseCanExecutedChanged makes the base commands and
 * then these three re-query their availability.
 */
using Pridabex.Windows.Source;
using System;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;

namespace Pridabex.Windows.Controller.ToolCommand
{
    class FacturaToolCommands : ToolCommandsEditBase
    {
        public FacturaToolCommands(FacturaController controller) : base(controller)
        { 
        }

        /// <summary>
        /// Uses 'as', so this is null if the base holds another controller type; the constructor
        /// only accepts a FacturaController.
        /// </summary>
        private FacturaController Controller
        {
            get { return base.Controller as FacturaController; }
        }
        #region SaveFacturaCommandsICommands
        private DelegateCommandAsyncCanExecute _saveFacturaCommand;

        public ICommand SaveFacturaCommand
        {
            get
            {
                // Created once and reused, so RaiseCanExecuteChanged reaches the same instance
                // that bound controls hold.
                if (_saveFacturaCommand == null)
                {
                    _saveFacturaCommand = new DelegateCommandAsyncCanExecute(new Action(SaveFacturaCommandExecute), new Func<bool>(SaveFacturaCommandCanExecute));
                }
                return _saveFacturaCommand;
            }
        }

        private void SaveFacturaCommandExecute()
        {
            // Only OK continues; Cancel leaves the invoice untouched and still in edit.
            var al = MessageBoxPridaBex.Show("Cuando guarde la factura ya no podrá editarse, ¿está seguro de querer guardar e imprimir la factura?", "Pridabex",MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
            if (al == MessageBoxResult.OK)
            {
                // The flag is true only for the duration of EndEdit and is reset right after it.
                this.Controller.Current.GuardarAdmitido = true;
                this.Controller.EndEdit();
                this.Controller.Current.GuardarAdmitido = false;
                // Printing happens only when the invoice has a positive ID after EndEdit; with an
                // ID of 0 nothing is printed.
                if (this.Controller.Current.FacturaID > 0)
                {
                    this.Controller.Print();
                }
            }
        }

        private bool SaveFacturaCommandCanExecute()
        {
            // Requires the Add state, the exact opposite of the print commands' condition.
            return this.Controller.Current != null && this.Controller.State == EditBaseControllerState.Add;
        }
        #endregion SaveFacturaCommandsICommands

        #region ImprimirFacturaCommandsICommands
        private DelegateCommandAsyncCanExecute _imprimirFacturaCommand;

        public ICommand ImprimirFacturaCommand
        {
            get
            {
                if (_imprimirFacturaCommand == null)
                {
                    _imprimirFacturaCommand = new DelegateCommandAsyncCanExecute(new Action(ImprimirFacturaCommandExecute), new Func<bool>(ImprimirFacturaCommandCanExecute));
                }
                return _imprimirFacturaCommand;
            }
        }

        private void ImprimirFacturaCommandExecute()
        {
            this.Controller.Print();
        }

        private bool ImprimirFacturaCommandCanExecute()
        {
            // Any state other than Add allows printing, as long as an invoice is selected.
            return this.Controller.Current != null && !(this.Controller.State == EditBaseControllerState.Add); 

        }
        #endregion ImprimirFacturaCommandsICommands

        #region ImprimirFacturaCommand2CommandsICommands
        private DelegateCommandAsyncCanExecute _imprimirFacturaCommand2;

        public ICommand ImprimirFacturaCommand2
        {
            get
            {
                if (_imprimirFacturaCommand2 == null)
                {
                    _imprimirFacturaCommand2 = new DelegateCommandAsyncCanExecute(new Action(ImprimirFactura2CommandExecute), new Func<bool>(ImprimirFactura2CommandCanExecute));
                }
                return _imprimirFacturaCommand2;
            }
        }

        private void ImprimirFactura2CommandExecute()
        {
            // Same availability rule as ImprimirFacturaCommand; only the print routine called
            // differs.
            this.Controller.Print2();
        }

        private bool ImprimirFactura2CommandCanExecute()
        {
            return this.Controller.Current != null && !(this.Controller.State == EditBaseControllerState.Add);

        }
        #endregion ImprimirFacturaCommand2CommandsICommands

        #region override
        override public void RaiseCanExecutedChanged()
        {
            base.RaiseCanExecutedChanged();
            // Reading the property builds the command if needed, so the null check always passes
            // and the backing field is set before it is used.
            if (SaveFacturaCommand != null) _saveFacturaCommand.RaiseCanExecuteChanged();
            if (ImprimirFacturaCommand != null) _imprimirFacturaCommand.RaiseCanExecuteChanged();
            if (ImprimirFacturaCommand2 != null) _imprimirFacturaCommand2.RaiseCanExecuteChanged();
        }
        #endregion override

    }
}
